using System;
using Microsoft.VisualBasic;

namespace ZalveRo
{
	/// <summary>
	/// Does the host's part: creates the add-in by its ProgId, binds to it by name, and makes the
	/// items on the command line current: a URL begins an item, Attribute=value sets its info.
	/// </summary>
	static class Program
	{	static void Main(string[] args)
		{	dynamic addIn = Interaction.CreateObject("WMP.NET.Plugins");
			Console.WriteLine(addIn.Description);
			Console.WriteLine(addIn.NowPlaying);
			dynamic item = null;
			foreach (string arg in args)
			{	int equals = arg.IndexOf('=');
				if (equals >= 0)
				{	item.setItemInfo(arg.Substring(0, equals), arg.Substring(equals + 1));
					continue;
				}
				Play(addIn, item);
				item = addIn.Core.newMedia(arg);
			}
			Play(addIn, item);
		}

		static void Play(dynamic addIn, dynamic item)
		{	if (item == null) return;
			addIn.Core.currentMedia = item;
			Console.WriteLine(addIn.NowPlaying);
		}
	}
}
