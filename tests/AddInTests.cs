/*
 * Tests the add-in as a host uses it: they create it by its ProgId with late binding, then drive
 * it through its Core by calling newMedia and setItemInfo and assigning currentMedia, which raises
 * CurrentItemChange. Before any queue is opened, each test points MSMQ_DIR at a fresh random temp
 * folder. The private queue WmpNow then maps to Private$/WmpNow under that folder, with one XML
 * file per sent message. The tests check these files, and the .wmpnow files in Msg beside the
 * assembly when no queue folder exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.VisualBasic;
using Xunit;

namespace ZalveRo
{
	/// <summary>The add-in as a host joins it: created by its ProgId and bound by name.</summary>
	public class AddInTests
	{	string queues = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		string queue;
		string msg = Path.Combine(Path.GetDirectoryName(typeof(MediaInfo).Assembly.Location), "Msg");

		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own queue root, set
		/// before the add-in is created.
		/// </summary>
		public AddInTests()
		{	Environment.SetEnvironmentVariable("MSMQ_DIR", queues);
			queue = Path.Combine(queues, "Private$", "WmpNow");
		}

		static dynamic Play(dynamic addIn, string url, params string[] info)
		{	dynamic item = addIn.Core.newMedia(url);
			// Takes attribute and value pairs: ("MediaType", "Audio", "Artist", "Ann") sets two
			// attributes.
			for (int i = 0; i < info.Length; i += 2) item.setItemInfo(info[i], info[i + 1]);
			addIn.Core.currentMedia = item;
			return addIn;
		}

		[Fact]
		public void StartPurgesTheQueueAndSendsTheStartMessage()
		{	Directory.CreateDirectory(queue);
			// A leftover file, so Single below proves the queue was purged before the start
			// message was sent.
			File.WriteAllText(Path.Combine(queue, "0.xml"), "<message />");
			dynamic addIn = Interaction.CreateObject("WMP.NET.Plugins");
			Assert.Equal(".Net Plugins for WMP", addIn.Description);
			Assert.Equal("Test WmpNow", addIn.NowPlaying);
			XElement start = XElement.Load(Directory.GetFiles(queue).Single());
			Assert.StartsWith("Start WMP at ", start.Element("string").Value);
		}

		[Fact]
		public void ItemChangeSendsOneMessageToTheQueue()
		{	Directory.CreateDirectory(queue);
			dynamic addIn = Play(Interaction.CreateObject("WMP.NET.Plugins"), "/music/song.mp3", "MediaType", "Audio", "Artist", "Ann");
			Assert.Equal("song", addIn.NowPlaying);
			// Names are 19-digit tick counts, so name order is sending order: files[0] is the
			// start message and files[1] the item change.
			string[] files = Directory.GetFiles(queue).OrderBy(f => f).ToArray();
			Assert.Equal(2, files.Length);
			XElement sent = XElement.Load(files[1]);
			Assert.Equal("audio", (string)sent.Attribute("label"));
			// The receiveBy attribute is written only when TimeToBeReceived was set.
			Assert.True(DateTime.Parse((string)sent.Attribute("receiveBy")) > DateTime.Now.AddHours(23));
			Assert.Equal("Ann", sent.Element("media").Element("Artist").Value);
			// A queue that fails on sending must not throw into the player.
			Directory.Delete(queue, true);
			Play(addIn, "/music/next.mp3");
		}

		[Fact]
		public void WithoutQueueItemsAreSavedBesideTheAddIn()
		{	foreach (string file in Directory.GetFiles(msg)) File.Delete(file);
			dynamic addIn = Play(Interaction.CreateObject("WMP.NET.Plugins"), "/music/song.mp3", "MediaType", "Audio", "Artist", "Ann", "Album", "One");
			MediaInfo audio = new MediaInfo(), video = new MediaInfo();
			Assert.True(audio.RestoreFrom(Path.Combine(msg, "audio.wmpnow")));
			Assert.Equal("song", audio.Name);
			Assert.Equal("One", audio.Album);
			Assert.Equal("/music/song.mp3", audio.SourceUrl);
			Play(addIn, "/video/clip.wmv", "MediaType", "Video", "Artist", "Bo");
			Assert.True(video.RestoreFrom(Path.Combine(msg, "video.wmpnow")));
			Assert.Null(video.Artist);
			// This item has no MediaType, so it is expected in NowPlaying.wmpnow.
			Play(addIn, "/other/thing");
			Assert.True(File.Exists(Path.Combine(msg, "NowPlaying.wmpnow")));
		}

		[Fact]
		public void RestoreFromGivesBackWhatSaveToWrote()
		{	string file = queues + ".wmpnow";
			MediaInfo saved = new MediaInfo { Name = "n", MediaType = "audio", Artist = "a", Album = "b", TrackNumber = "3", Genre = "g", Duration = "01:00", Bitrate = "128000", FileType = "mp3", FileSize = "99", SourceUrl = "u", PlayerVersion = "v", PlayerStatus = "s" };
			Assert.True(saved.SaveTo(file));
			MediaInfo restored = new MediaInfo();
			Assert.True(restored.RestoreFrom(file));
			foreach (var field in typeof(MediaInfo).GetFields())
				Assert.Equal(field.GetValue(saved), field.GetValue(restored));

			// Another root element makes RestoreFrom return false and leaves every field
			// unchanged.
			File.WriteAllText(file, "<other><Name>x</Name></other>");
			Assert.False(restored.RestoreFrom(file));
			Assert.Equal("n", restored.Name);
		}
	}
}
