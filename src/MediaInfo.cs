/*
 * Holds one media item's metadata as string fields and moves it between memory and an XML file.
 * XmlSerializer writes the public fields as child elements of a media root element, with the
 * player version and status as root attributes. SaveTo writes a file, and RestoreFrom reads one
 * back into this same instance through assign.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Text;

namespace ZalveRo
{
	[Serializable]
	[XmlRoot("media")]
	public class MediaInfo
	{	[XmlElement] public string Name;   string name;
		[XmlElement] public string MediaType; string mediaType;
		[XmlElement] public string Artist; string artist;
		[XmlElement] public string Album;  string album;
		[XmlElement] public string TrackNumber;  string trackNumber;
		[XmlElement] public string Genre;  string genre;
		[XmlElement] public string Duration; string duration;
		[XmlElement] public string Bitrate; string bitrate;
		[XmlElement] public string FileType; string fileType;
		[XmlElement] public string FileSize; string fileSize;
		[XmlElement] public string SourceUrl; string sourceUrl;
		[XmlAttribute] public string PlayerVersion; string playerVersion;
		[XmlAttribute] public string PlayerStatus; string playerStatus;

		/// <summary>
		/// Copies all thirteen serialized fields from mf, so values read into a fresh object can
		/// replace this instance's values while callers keep the same reference.
		/// </summary>
		public void assign(MediaInfo mf)
		{	Album = mf.Album;
			Artist = mf.Artist;
			Bitrate = mf.Bitrate;
			Duration = mf.Duration;
			FileSize = mf.FileSize;
			FileType = mf.FileType;
			Genre = mf.Genre;
			MediaType = mf.MediaType;
			Name = mf.Name;
			PlayerStatus = mf.PlayerStatus;
			PlayerVersion = mf.PlayerVersion;
			SourceUrl = mf.SourceUrl;
			TrackNumber = mf.TrackNumber;
		}


		public bool SaveTo(string FileName)
		{   XmlSerializer serializer;
			Type objectType = this.GetType();
			XmlTextWriter writer = null;

			try
			{	serializer = new XmlSerializer(objectType);
				// Creates or overwrites the file; the finally block closes it whether serializing
				// succeeds or throws.
				writer = new System.Xml.XmlTextWriter(FileName, Encoding.UTF8);
				writer.Formatting = System.Xml.Formatting.Indented;
				serializer.Serialize(writer, this);
				return true;
			}
			catch(Exception x)
			{	MessageBox.Show(x.Message, "Error while saving " + this.GetType().Name);
				return false;
			}
			finally
			{	if (writer!=null) writer.Close();
			}
		} //SaveTo


		/// <summary>
		/// Unlike SaveTo, any failure here, including a missing or malformed file, shows nothing
		/// and returns false, and this instance keeps its old values because assign is never
		/// reached.
		/// </summary>
		public bool RestoreFrom(string FileName)
		{	Type objectType = this.GetType();
			XmlSerializer serializer = new XmlSerializer(objectType);

			XmlTextReader reader = null;

			try
			{	reader = new XmlTextReader(FileName);
				// With no resolver, external resources such as DTDs named in the file are not
				// fetched.
				reader.XmlResolver = null;
				MediaInfo mf = (MediaInfo) serializer.Deserialize(reader);
				assign(mf);
				return true;
			}
			catch
			{	return false;
			}
			finally
			{	if (reader!=null) reader.Close();
			}
		} //RestoreFrom
	} // MediaInfo
}
