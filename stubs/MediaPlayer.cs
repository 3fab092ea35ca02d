// Stand-in for the media player's interop types: the player is a host program and is not here.
// It holds only what the add-in and the start call.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.MediaPlayer.Interop
{
	public interface IWMPMedia
	{	string name { get; }
		string sourceURL { get; }
		string durationString { get; }
		string getItemInfo(string attribute);
		void setItemInfo(string attribute, string value);
	}

	public interface IWMPCore3
	{	string versionInfo { get; }
		string status { get; }
	}

	public class WMPCore : IWMPCore3
	{	IWMPMedia current;
		public event Action<object> CurrentItemChange;

		public string versionInfo { get { return "Stand-in 1.0"; } }
		public string status { get { return current == null ? "Stopped" : "Playing"; } }

		public IWMPMedia newMedia(string url) { return new Media(url); }

		public IWMPMedia currentMedia
		{	get { return current; }
			set
			{	current = value;
				if (CurrentItemChange != null) CurrentItemChange(value);
			}
		}
	}

	public class Media : IWMPMedia
	{	Dictionary<string, string> info = new Dictionary<string, string>();
		public Media(string url) { sourceURL = url; }

		public string sourceURL { get; private set; }
		public string name { get { return Path.GetFileNameWithoutExtension(sourceURL); } }

		/// <summary>The "Duration" item info, in seconds, as minutes and seconds.</summary>
		public string durationString
		{	get
			{	int seconds;
				int.TryParse(getItemInfo("Duration"), out seconds);
				return String.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
			}
		}

		public string getItemInfo(string attribute)
		{	string value;
			return info.TryGetValue(attribute, out value) ? value : "";
		}

		public void setItemInfo(string attribute, string value) { info[attribute] = value; }
	}
}
