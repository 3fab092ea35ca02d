// Stand-in for Message Queuing, with only what the add-in calls. A private queue .\Private$\Name
// is the folder Private$/Name under the folder that MSMQ_DIR names (default: msmq in the temp
// folder); each message is one XML file in it, the files sorting in sending order.
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace System.Messaging
{
	public class Message
	{	public object Body;
		public string Label;
		public TimeSpan TimeToBeReceived = TimeSpan.MaxValue;
		public Message(object body) { Body = body; }
	}

	public class MessageQueue
	{	public static bool EnableConnectionCache;
		public bool UseJournalQueue;
		public long MaximumQueueSize;
		static long lastTicks;
		string folder;

		public MessageQueue(string path) { folder = Folder(path); }

		static string Folder(string path)
		{	string root = Environment.GetEnvironmentVariable("MSMQ_DIR") ?? Path.Combine(Path.GetTempPath(), "msmq");
			return Path.Combine(root, path.Substring(path.IndexOf('\\') + 1).Replace('\\', Path.DirectorySeparatorChar));
		}

		public static bool Exists(string path) { return Directory.Exists(Folder(path)); }

		public void Purge()
		{	foreach (string file in Directory.GetFiles(folder)) File.Delete(file);
		}

		public void Send(object body, string label) { Send(new Message(body) { Label = label }); }

		public void Send(Message message)
		{	lastTicks = Math.Max(DateTime.UtcNow.Ticks, lastTicks + 1);
			string file = Path.Combine(folder, lastTicks.ToString("D19") + ".xml");
			using (XmlWriter writer = XmlWriter.Create(file, new XmlWriterSettings { Indent = true }))
			{	writer.WriteStartElement("message");
				writer.WriteAttributeString("label", message.Label);
				if (message.TimeToBeReceived != TimeSpan.MaxValue)
					writer.WriteAttributeString("receiveBy", XmlConvert.ToString(DateTime.Now + message.TimeToBeReceived, XmlDateTimeSerializationMode.Local));
				new XmlSerializer(message.Body.GetType()).Serialize(writer, message.Body);
				writer.WriteEndElement();
			}
		}

		/// <summary>No handle is held, so a later Send works as before.</summary>
		public void Close() { }
	}
}
