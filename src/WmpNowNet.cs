/*
 * Exposes to COM an object that follows Windows Media Player's current item and reports each
 * change. The constructor creates a player core, hooks its item-change event and sets up an
 * optional local private message queue. On each change the handler fills a MediaInfo and sends it
 * to the queue when one was opened, or otherwise writes it as an XML file next to the module.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Messaging;

namespace ZalveRo
{
	[ProgId("WMP.NET.Plugins")]
	[Guid("787161E4-6ADC-4dc6-82BA-3403314E6B16")]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	public class WmpNowNet
	{	string descr = ".Net Plugins for WMP";
		string lastName = "Test WmpNow";
		string QueuePath = @".\Private$\WmpNow";
		string MsgSubdir = "Msg";
		/// <summary>
		/// Made by the constructor; the casts to IWMPCore3 in the item-change handler need it set.
		/// </summary>
		Microsoft.MediaPlayer.Interop.WMPCore core = null;
		System.Messaging.MessageQueue mq = null;

		public WmpNowNet()
		{   core = new Microsoft.MediaPlayer.Interop.WMPCore();
			core.CurrentItemChange += Wmp_CurrentItemChange;
			InitMessaging();
		}

		public object Core
		{
			get { return core; }
		}

		public string Description
		{
			get { return descr; }
		}

		public string NowPlaying
		{
			get { return lastName; }
		}

		private void InitMessaging()
		{   InitMq();
			if (mq!=null)
			{	string msg = String.Format("Start WMP at {0}", DateTime.Now);
				// Close releases the queue's resources, but mq stays set, so the item-change
				// handler still sends to it later.
				mq.Send(msg, msg); mq.Close();
			}
		}

		/// <summary>
		/// Leaves mq null when the queue doesn't exist or opening it throws; the handler tests for
		/// null to choose between queue and file output.
		/// </summary>
		private void InitMq()
		{
			try
			{	if (MessageQueue.Exists(QueuePath))
				{	MessageQueue.EnableConnectionCache = true;
					mq = new MessageQueue(QueuePath);
					// Discards messages left from earlier runs before the start message is sent.
					mq.Purge();
					mq.UseJournalQueue = false ; 
					mq.MaximumQueueSize = 10000;
				}
				else
				{	mq = null;
				}
			}
			catch
			{	mq = null;
			}
		}

		private void Wmp_CurrentItemChange(object pdispMedia)
		{	ZalveRo.MediaInfo mf = new ZalveRo.MediaInfo();
			Microsoft.MediaPlayer.Interop.IWMPMedia media = (Microsoft.MediaPlayer.Interop.IWMPMedia) pdispMedia;
			
			lastName = mf.Name = media.name;
			mf.MediaType  = media.getItemInfo("MediaType").ToLower();
			mf.PlayerVersion  = ""+((Microsoft.MediaPlayer.Interop.IWMPCore3) core).versionInfo;
			mf.PlayerStatus   = ""+((Microsoft.MediaPlayer.Interop.IWMPCore3) core).status;
			// An empty media type falls back to NowPlaying, which then also becomes the message
			// label or the file name.
			if (mf.MediaType==""||mf.MediaType==null)
			{	mf.MediaType = "NowPlaying";
			}
			// Only audio items get artist, album, track, size and source details; other types
			// carry just name, type and player fields.
			if (mf.MediaType=="audio")
			{	mf.Artist  = media.getItemInfo("Artist");
				mf.Album   = media.getItemInfo("Album");
				mf.TrackNumber  = media.getItemInfo("WM/TrackNumber");
				mf.Genre   = media.getItemInfo("Genre");

				mf.Duration    = media.durationString;

				mf.Bitrate = media.getItemInfo("Bitrate");
				mf.FileSize= media.getItemInfo("FileSize");
				mf.SourceUrl= media.sourceURL;
				mf.FileType= media.getItemInfo("FileType");
			}
			
			if (mq!=null)
			{	try
				{	System.Messaging.Message msg = new System.Messaging.Message(mf);
					// Item messages that nobody reads expire after a day.
					msg.TimeToBeReceived = new TimeSpan(24,0,0);
					msg.Label = mf.MediaType;
					mq.Send(msg);
					mq.Close();
				} 
				catch (Exception x)
				{	// The queue that just failed may fail again; that must not escape into the player.
					try { mq.Send(x.ToString(),"Error"); } catch { }
				}
			}
			else
			{	string msgName = Path.Combine(Path.Combine(new FileInfo(GetType().Module.FullyQualifiedName).DirectoryName, MsgSubdir),mf.MediaType+".wmpnow");
				mf.SaveTo(msgName);
			}
		}
	} // WmpNowNet
}
