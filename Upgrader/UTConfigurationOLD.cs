/*
 * Holds the settings of an older configuration format and reads and writes them as XML in
 * Config.cfg, inside a MediaStar folder under the user's Personal folder. Load starts from an
 * instance with default values. It then overwrites each field whose element it finds under a
 * MediaStar root and ignores any other element names. Save writes the fields back under the same
 * element names, with colours converted both ways by one shared ColorConverter. The background
 * image itself is never saved; Load reads it from its file only when BackgroundUseImage is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Upgrader
{
	public class UTConfigurationOLD
	{
		/// <summary>
		/// Save skips this element when the path is empty, so Load then keeps this empty default.
		/// </summary>
		private string _BackgroundImageFile = "";
		/// <summary>
		/// Each initial value here is what Load keeps when the file has no element for that field.
		/// </summary>
		private Color _BackgroundColor = Color.Black;
		private bool _BackgroundUseImage;
		/// <summary>
		/// Not written by Save. Load fills it from BackgroundImageFile only when BackgroundUseImage
		/// is true, and leaves it null if that file cannot be loaded.
		/// </summary>
		private Image _BackgroundImage;

		private Color _PlaybackPlayingColor = Color.Lime;
		private Color _PlaybackNonPlayingColor = Color.Red;
		private Color _PlaybackFieldBackColor = Color.Black;
		private Color _PlaybackFieldForeColor = Color.White;

		/// <summary>
		/// Written with double.ToString and read with double.Parse, both using the current
		/// culture's number format.
		/// </summary>
		private double _FadeTime = 1.8;
		/// <summary>
		/// Written and read as integer text; no range is enforced here or in the property.
		/// </summary>
		private int _MasterVolume = 80;

		private bool _LCDDisplay;
		private bool _FadeVideo = true;
		private bool _PowerPointPresenter;
		private bool _AudioImageHide = true;

		private bool _KeypadFade;
		private bool _KeypadAutoPlay;
		private bool _KeypadPositionSave;

		/// <summary>
		/// Written together with LastPlaylistTrack, and only when this string is non-empty.
		/// </summary>
		private string _LastPlaylist = "";
		private int _LastPlaylistTrack;

		private string _CustomSoftware1 = "";
		private string _CustomSoftware2 = "";
		/// <summary>
		/// Both keys default to -1 and are always saved, even while their software strings are
		/// empty.
		/// </summary>
		private int _CustomSoftware1Key = -1;
		private int _CustomSoftware2Key = -1;

		private bool _CameraEnabled;
		/// <summary>
		/// Always saved, as an empty element when empty, which reads back as an empty string.
		/// </summary>
		private string _CameraName = "";
		private bool _CameraAlwaysOn;
		private bool _CameraFadeIn = true;
		private bool _CameraFadeOut = true;

		/// <summary>
		/// Six default slots from the constructor. Load replaces the whole array with one button
		/// per child of RemoteButtons, so the length can differ from six.
		/// </summary>
		private UTRemoteButtonOLD[] _RemoteButton = new UTRemoteButtonOLD[6];

		/// <summary>
		/// Saved only when non-empty, like BackgroundImageFile.
		/// </summary>
		private string _SpecialSoftware = "";

		public string BackgroundImageFile
		{
			get { return this._BackgroundImageFile; }
			set { this._BackgroundImageFile = value; }
		}
		public Color BackgroundColor
		{
			get { return this._BackgroundColor; }
			set { this._BackgroundColor = value; }
		}
		public bool BackgroundUseImage
		{
			get { return this._BackgroundUseImage; }
			set { this._BackgroundUseImage = value; }
		}
		/// <summary>
		/// Setting this does not change BackgroundImageFile, and Save never writes the image, so
		/// only the file path persists.
		/// </summary>
		public Image BackgroundImage
		{
			get { return this._BackgroundImage; }
			set { this._BackgroundImage = value; }
		}

		public Color PlaybackPlayingColor
		{
			get { return this._PlaybackPlayingColor; }
			set { this._PlaybackPlayingColor = value; }
		}
		public Color PlaybackNonPlayingColor
		{
			get { return this._PlaybackNonPlayingColor; }
			set { this._PlaybackNonPlayingColor = value; }
		}
		public Color PlaybackFieldBackColor
		{
			get { return this._PlaybackFieldBackColor; }
			set { this._PlaybackFieldBackColor = value; }
		}
		public Color PlaybackFieldForeColor
		{
			get { return this._PlaybackFieldForeColor; }
			set { this._PlaybackFieldForeColor = value; }
		}

		public double FadeTime
		{
			get { return this._FadeTime; }
			set { this._FadeTime = value; }
		}
		/// <summary>
		/// Any int is accepted; no clamping happens on set or on save.
		/// </summary>
		public int MasterVolume
		{
			get { return this._MasterVolume; }
			set { this._MasterVolume = value; }
		}

		public bool LCDDisplay
		{
			get { return this._LCDDisplay; }
			set { this._LCDDisplay = value; }
		}
		public bool FadeVideo
		{
			get { return this._FadeVideo; }
			set { this._FadeVideo = value; }
		}
		public bool PowerPointPresenter
		{
			get { return this._PowerPointPresenter; }
			set { this._PowerPointPresenter = value; }
		}
		public bool AudioImageHide
		{
			get { return this._AudioImageHide; }
			set { this._AudioImageHide = value; }
		}

		public bool KeypadFade
		{
			get { return this._KeypadFade; }
			set { this._KeypadFade = value; }
		}
		public bool KeypadAutoPlay
		{
			get { return this._KeypadAutoPlay; }
			set { this._KeypadAutoPlay = value; }
		}
		public bool KeypadPositionSave
		{
			get { return this._KeypadPositionSave; }
			set { this._KeypadPositionSave = value; }
		}

		/// <summary>
		/// An empty value makes Save leave out both this and LastPlaylistTrack.
		/// </summary>
		public string LastPlaylist
		{
			get { return this._LastPlaylist; }
			set { this._LastPlaylist = value; }
		}
		public int LastPlaylistTrack
		{
			get { return this._LastPlaylistTrack; }
			set { this._LastPlaylistTrack = value; }
		}

		public string CustomSoftware1
		{
			get { return this._CustomSoftware1; }
			set { this._CustomSoftware1 = value; }
		}
		public string CustomSoftware2
		{
			get { return this._CustomSoftware2; }
			set { this._CustomSoftware2 = value; }
		}
		public int CustomSoftware1Key
		{
			get { return this._CustomSoftware1Key; }
			set { this._CustomSoftware1Key = value; }
		}
		public int CustomSoftware2Key
		{
			get { return this._CustomSoftware2Key; }
			set { this._CustomSoftware2Key = value; }
		}

		public bool CameraEnabled
		{
			get { return this._CameraEnabled; }
			set { this._CameraEnabled = value; }
		}
		public string CameraName
		{
			get { return this._CameraName; }
			set { this._CameraName = value; }
		}
		public bool CameraAlwaysOn
		{
			get { return this._CameraAlwaysOn; }
			set { this._CameraAlwaysOn = value; }
		}
		public bool CameraFadeIn
		{
			get { return this._CameraFadeIn; }
			set { this._CameraFadeIn = value; }
		}
		public bool CameraFadeOut
		{
			get { return this._CameraFadeOut; }
			set { this._CameraFadeOut = value; }
		}

		/// <summary>
		/// Returns the array itself, so changes to its items show up in the next Save.
		/// </summary>
		public UTRemoteButtonOLD[] RemoteButton
		{
			get { return this._RemoteButton; }
			set { this._RemoteButton = value; }
		}

		public string SpecialSoftware
		{
			get { return this._SpecialSoftware; }
			set { this._SpecialSoftware = value; }
		}

		/// <summary>
		/// Default button mapping, each made from two UTRemoteAction values. It survives Load when
		/// the file has no RemoteButtons element.
		/// </summary>
		public UTConfigurationOLD()
		{
			this._RemoteButton[0] = new UTRemoteButtonOLD(UTRemoteAction.Pause, UTRemoteAction.Play);
			this._RemoteButton[1] = new UTRemoteButtonOLD(UTRemoteAction.Fade, UTRemoteAction.Next);
			this._RemoteButton[2] = new UTRemoteButtonOLD(UTRemoteAction.Previous, UTRemoteAction.Previous);
			this._RemoteButton[3] = new UTRemoteButtonOLD(UTRemoteAction.VolUp, UTRemoteAction.VolUp);
			this._RemoteButton[4] = new UTRemoteButtonOLD(UTRemoteAction.VolDown, UTRemoteAction.VolDown);
			this._RemoteButton[5] = new UTRemoteButtonOLD(UTRemoteAction.VolReset, UTRemoteAction.VolReset);
		}



		/// <summary>
		/// Shared by Save and ParseColor. ConvertToString writes named colours by name, for example
		/// Color.Lime as "Lime", and ConvertFromString reads that text back.
		/// </summary>
		private static ColorConverter _ColorConverter = new ColorConverter();
		/// <summary>
		/// Used both as the root element name and as the folder name in ConfigFileName.
		/// </summary>
		private const string XML_RootNode = "MediaStar";
		/// <summary>
		/// Load and Save each use these as element names. A renamed constant no longer matches
		/// older files, whose value Load would then skip.
		/// </summary>
		private const string XML_BackgroundImageFile = "BackgroundImageFile";
		private const string XML_BackgroundColor = "BackgroundColor";
		private const string XML_BackgroundUseImage = "BackgroundUseImage";
		private const string XML_PlaybackPlayingColor = "PlaybackPlayingColor";
		private const string XML_PlaybackNonPlayingColor = "PlaybackNonPlayingColor";
		private const string XML_PlaybackFieldBackColor = "PlaybackFieldBackColor";
		private const string XML_PlaybackFieldForeColor = "PlaybackFieldForeColor";
		private const string XML_FadeTime = "FadeTime";
		private const string XML_MasterVolume = "MasterVolume";
		private const string XML_LCDDisplay = "LCDDisplay";
		private const string XML_FadeVideo = "FadeVideo";
		private const string XML_PowerPointPresenter = "PowerPointPresenter";
		private const string XML_AudioImageHide = "AudioImageHide";
		private const string XML_KeypadFade = "KeypadFade";
		private const string XML_KeypadAutoPlay = "KeypadAutoPlay";
		private const string XML_KeypadPositionSave = "KeypadPositionSave";
		private const string XML_LastPlaylist = "LastPlaylist";
		private const string XML_LastPlaylistTrack = "LastPlaylistTrack";
		private const string XML_CustomSoftware1 = "CustomSoftware1";
		private const string XML_CustomSoftware2 = "CustomSoftware2";
		private const string XML_CustomSoftware1Key = "CustomSoftware1Key";
		private const string XML_CustomSoftware2Key = "CustomSoftware2Key";
		private const string XML_CameraEnabled = "CameraEnabled";
		private const string XML_CameraName = "CameraName";
		private const string XML_CameraAlwaysOn = "CameraAlwaysOn";
		private const string XML_CameraFadeIn = "CameraFadeIn";
		private const string XML_CameraFadeOut = "CameraFadeOut";
		/// <summary>
		/// Holds one child element per button, written and read by UTRemoteButtonOLD.
		/// </summary>
		private const string XML_RemoteButtonCollection = "RemoteButtons";
		private const string XML_SpecialSoftware = "SpecialSoftware";

		/// <summary>
		/// For example, a Personal folder "Documents" gives Documents\MediaStar\Config.cfg.
		/// </summary>
		public static string ConfigFileName()
		{
			return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), XML_RootNode), "Config.cfg");
		}
		/// <summary>
		/// Returns null when the root element has another name. Every exception from reading or
		/// parsing is rethrown to the caller, such as a missing file, malformed XML, or text that
		/// bool.Parse, int.Parse, double.Parse or ParseColor rejects.
		/// </summary>
		public static UTConfigurationOLD Load()
		{
			try
			{
				XmlDocument Doc = new XmlDocument();
				// With no resolver, the document does not fetch external resources such as a
				// referenced DTD while loading.
				Doc.XmlResolver = null;
				Doc.Load(UTConfigurationOLD.ConfigFileName());
				// Starts from the constructor defaults, so fields whose elements are absent keep
				// them.
				UTConfigurationOLD Data = new UTConfigurationOLD();

				if (Doc.DocumentElement.Name == XML_RootNode)
				{
					// A repeated element overwrites the earlier value, since each match assigns
					// its field. Names not listed in the switch are skipped.
					foreach (XmlNode SubNode in Doc.DocumentElement.ChildNodes)
					{
						switch (SubNode.Name)
						{
							case XML_BackgroundImageFile: Data._BackgroundImageFile = SubNode.InnerText; break;
							// Colour text that the converter rejects throws and ends the whole
							// Load.
							case XML_BackgroundColor: Data._BackgroundColor = Data.ParseColor(SubNode.InnerText); break;
							// bool.Parse accepts "True" and "False" in any letter case, matching
							// what Save writes.
							case XML_BackgroundUseImage: Data._BackgroundUseImage = bool.Parse(SubNode.InnerText); break;
							case XML_PlaybackPlayingColor: Data._PlaybackPlayingColor = Data.ParseColor(SubNode.InnerText); break;
							case XML_PlaybackNonPlayingColor: Data._PlaybackNonPlayingColor = Data.ParseColor(SubNode.InnerText); break;
							case XML_PlaybackFieldBackColor: Data._PlaybackFieldBackColor = Data.ParseColor(SubNode.InnerText); break;
							case XML_PlaybackFieldForeColor: Data._PlaybackFieldForeColor = Data.ParseColor(SubNode.InnerText); break;

							case XML_FadeTime: Data._FadeTime = double.Parse(SubNode.InnerText); break;
							case XML_MasterVolume: Data._MasterVolume = int.Parse(SubNode.InnerText); break;

							case XML_LCDDisplay: Data._LCDDisplay = bool.Parse(SubNode.InnerText); break;
							case XML_FadeVideo: Data._FadeVideo = bool.Parse(SubNode.InnerText); break;
							case XML_PowerPointPresenter: Data._PowerPointPresenter = bool.Parse(SubNode.InnerText); break;
							case XML_AudioImageHide: Data._AudioImageHide = bool.Parse(SubNode.InnerText); break;

							case XML_KeypadFade: Data._KeypadFade = bool.Parse(SubNode.InnerText); break;
							case XML_KeypadAutoPlay: Data._KeypadAutoPlay = bool.Parse(SubNode.InnerText); break;
							case XML_KeypadPositionSave: Data._KeypadPositionSave = bool.Parse(SubNode.InnerText); break;

							case XML_LastPlaylist: Data._LastPlaylist = SubNode.InnerText; break;
							case XML_LastPlaylistTrack: Data._LastPlaylistTrack = int.Parse(SubNode.InnerText); break;

							case XML_CameraEnabled: Data._CameraEnabled = bool.Parse(SubNode.InnerText); break;
							case XML_CameraName: Data._CameraName = SubNode.InnerText; break;
							case XML_CameraAlwaysOn: Data._CameraAlwaysOn = bool.Parse(SubNode.InnerText); break;
							case XML_CameraFadeIn: Data._CameraFadeIn = bool.Parse(SubNode.InnerText); break;
							case XML_CameraFadeOut: Data._CameraFadeOut = bool.Parse(SubNode.InnerText); break;

							case XML_CustomSoftware1: Data._CustomSoftware1 = SubNode.InnerText; break;
							case XML_CustomSoftware2: Data._CustomSoftware2 = SubNode.InnerText; break;
							case XML_CustomSoftware1Key: Data._CustomSoftware1Key = int.Parse(SubNode.InnerText); break;
							case XML_CustomSoftware2Key: Data._CustomSoftware2Key = int.Parse(SubNode.InnerText); break;

							// Replaces the default array outright; an empty RemoteButtons element
							// gives an empty array.
							case XML_RemoteButtonCollection:
								{
									List<UTRemoteButtonOLD> Buttons = new List<UTRemoteButtonOLD>();
									// Each child node is passed to FromXML in file order, so
									// button order follows the file.
									foreach (XmlNode Node in SubNode.ChildNodes)
										Buttons.Add(UTRemoteButtonOLD.FromXML(Node));
									Data._RemoteButton = Buttons.ToArray();
								}
								break;

							case XML_SpecialSoftware: Data._SpecialSoftware = SubNode.InnerText; break;
						}
					}

					// Checked after the loop, so BackgroundUseImage and BackgroundImageFile are
					// both read regardless of element order.
					if (Data._BackgroundUseImage)
					{
						// A failed image load is not fatal. BackgroundImage stays null while
						// BackgroundUseImage remains true.
						try { Data._BackgroundImage = Image.FromFile(Data._BackgroundImageFile); }
						catch { Data._BackgroundImage = null; }
					}

					return Data;
				}
			}
			catch { throw; }

			// Reached only when the root element is not named MediaStar.
			return null;
		}
		/// <summary>
		/// Rebuilds the whole document and replaces the file. The instance lock keeps two Save
		/// calls on the same object from building documents at once.
		/// </summary>
		public void Save()
		{
			lock (this)
			{
				XmlDocument Doc = new XmlDocument();
				XmlNode Root = Doc.CreateElement(XML_RootNode);
				// Elements written only when their string is non-empty are BackgroundImageFile,
				// LastPlaylist with its track, and SpecialSoftware; every other element is always
				// written.
				if (!string.IsNullOrEmpty(this._BackgroundImageFile))
				{
					XmlNode Node = Doc.CreateElement(XML_BackgroundImageFile);
					Node.InnerText = this._BackgroundImageFile;
					Root.AppendChild(Node);
				}
				XmlNode BackgroundColorNode = Doc.CreateElement(XML_BackgroundColor);
				// Written as ColorConverter text, which ParseColor reads back on Load.
				BackgroundColorNode.InnerText = UTConfigurationOLD._ColorConverter.ConvertToString(this._BackgroundColor);
				Root.AppendChild(BackgroundColorNode);

				XmlNode BackgroundUseImageNode = Doc.CreateElement(XML_BackgroundUseImage);
				// bool.ToString gives "True" or "False", which bool.Parse in Load accepts.
				BackgroundUseImageNode.InnerText = this._BackgroundUseImage.ToString();
				Root.AppendChild(BackgroundUseImageNode);


				XmlNode PlaybackPlayingColorNode = Doc.CreateElement(XML_PlaybackPlayingColor);
				PlaybackPlayingColorNode.InnerText = UTConfigurationOLD._ColorConverter.ConvertToString(this._PlaybackPlayingColor);
				Root.AppendChild(PlaybackPlayingColorNode);
				XmlNode PlaybackNonPlayingColorNode = Doc.CreateElement(XML_PlaybackNonPlayingColor);
				PlaybackNonPlayingColorNode.InnerText = UTConfigurationOLD._ColorConverter.ConvertToString(this._PlaybackNonPlayingColor);
				Root.AppendChild(PlaybackNonPlayingColorNode);
				XmlNode PlaybackFieldBackColorNode = Doc.CreateElement(XML_PlaybackFieldBackColor);
				PlaybackFieldBackColorNode.InnerText = UTConfigurationOLD._ColorConverter.ConvertToString(this._PlaybackFieldBackColor);
				Root.AppendChild(PlaybackFieldBackColorNode);
				XmlNode PlaybackFieldForeColorNode = Doc.CreateElement(XML_PlaybackFieldForeColor);
				PlaybackFieldForeColorNode.InnerText = UTConfigurationOLD._ColorConverter.ConvertToString(this._PlaybackFieldForeColor);
				Root.AppendChild(PlaybackFieldForeColorNode);

				XmlNode FadeTimeNode = Doc.CreateElement(XML_FadeTime);
				// Current-culture text, read back by double.Parse in the same culture.
				FadeTimeNode.InnerText = this._FadeTime.ToString();
				Root.AppendChild(FadeTimeNode);
				XmlNode MasterVolumeNode = Doc.CreateElement(XML_MasterVolume);
				MasterVolumeNode.InnerText = this._MasterVolume.ToString();
				Root.AppendChild(MasterVolumeNode);
				XmlNode LCDDisplayNode = Doc.CreateElement(XML_LCDDisplay);
				LCDDisplayNode.InnerText = this._LCDDisplay.ToString();
				Root.AppendChild(LCDDisplayNode);
				XmlNode FadeVideoNode = Doc.CreateElement(XML_FadeVideo);
				FadeVideoNode.InnerText = this._FadeVideo.ToString();
				Root.AppendChild(FadeVideoNode);
				XmlNode PowerPointPresenterNode = Doc.CreateElement(XML_PowerPointPresenter);
				PowerPointPresenterNode.InnerText = this._PowerPointPresenter.ToString();
				Root.AppendChild(PowerPointPresenterNode);
				XmlNode AudioImageHideNode = Doc.CreateElement(XML_AudioImageHide);
				AudioImageHideNode.InnerText = this._AudioImageHide.ToString();
				Root.AppendChild(AudioImageHideNode);

				XmlNode KeypadFadeNode = Doc.CreateElement(XML_KeypadFade);
				KeypadFadeNode.InnerText = this._KeypadFade.ToString();
				Root.AppendChild(KeypadFadeNode);
				XmlNode KeypadAutoPlayNode = Doc.CreateElement(XML_KeypadAutoPlay);
				KeypadAutoPlayNode.InnerText = this._KeypadAutoPlay.ToString();
				Root.AppendChild(KeypadAutoPlayNode);
				XmlNode KeypadPositionSaveNode = Doc.CreateElement(XML_KeypadPositionSave);
				KeypadPositionSaveNode.InnerText = this._KeypadPositionSave.ToString();
				Root.AppendChild(KeypadPositionSaveNode);

				// The track is stored only alongside a playlist, so an empty playlist makes Load
				// keep the track's default of 0.
				if (!string.IsNullOrEmpty(this._LastPlaylist))
				{
					XmlNode LastPlaylistNode = Doc.CreateElement(XML_LastPlaylist);
					LastPlaylistNode.InnerText = this._LastPlaylist;
					Root.AppendChild(LastPlaylistNode);
					XmlNode LastPlaylistTrackNode = Doc.CreateElement(XML_LastPlaylistTrack);
					LastPlaylistTrackNode.InnerText = this._LastPlaylistTrack.ToString();
					Root.AppendChild(LastPlaylistTrackNode);
				}

				XmlNode CameraEnabledNode = Doc.CreateElement(XML_CameraEnabled);
				CameraEnabledNode.InnerText = this._CameraEnabled.ToString();
				Root.AppendChild(CameraEnabledNode);
				XmlNode CameraNameNode = Doc.CreateElement(XML_CameraName);
				// Written even when empty, so Load then sets the name to an empty string.
				CameraNameNode.InnerText = this._CameraName;
				Root.AppendChild(CameraNameNode);
				XmlNode CameraAlwaysOnNode = Doc.CreateElement(XML_CameraAlwaysOn);
				CameraAlwaysOnNode.InnerText = this._CameraAlwaysOn.ToString();
				Root.AppendChild(CameraAlwaysOnNode);
				XmlNode CameraFadeInNode = Doc.CreateElement(XML_CameraFadeIn);
				CameraFadeInNode.InnerText = this._CameraFadeIn.ToString();
				Root.AppendChild(CameraFadeInNode);
				XmlNode CameraFadeOutNode = Doc.CreateElement(XML_CameraFadeOut);
				CameraFadeOutNode.InnerText = this._CameraFadeOut.ToString();
				Root.AppendChild(CameraFadeOutNode);

				XmlNode CustomSoftware1Node = Doc.CreateElement(XML_CustomSoftware1);
				CustomSoftware1Node.InnerText = this._CustomSoftware1;
				Root.AppendChild(CustomSoftware1Node);
				XmlNode CustomSoftware2Node = Doc.CreateElement(XML_CustomSoftware2);
				CustomSoftware2Node.InnerText = this._CustomSoftware2;
				Root.AppendChild(CustomSoftware2Node);
				XmlNode CustomSoftware1KeyNode = Doc.CreateElement(XML_CustomSoftware1Key);
				CustomSoftware1KeyNode.InnerText = this._CustomSoftware1Key.ToString();
				Root.AppendChild(CustomSoftware1KeyNode);
				XmlNode CustomSoftware2KeyNode = Doc.CreateElement(XML_CustomSoftware2Key);
				CustomSoftware2KeyNode.InnerText = this._CustomSoftware2Key.ToString();
				Root.AppendChild(CustomSoftware2KeyNode);

				// Buttons are written in array order, which Load preserves when it rebuilds the
				// array.
				XmlNode RemoteButtonNode = Doc.CreateElement(XML_RemoteButtonCollection);
				foreach (UTRemoteButtonOLD Button in this._RemoteButton)
					RemoteButtonNode.AppendChild(Button.ToXMLNode(Doc));
				Root.AppendChild(RemoteButtonNode);

				if (!string.IsNullOrEmpty(this._SpecialSoftware))
				{
					XmlNode SpecialSoftwareNode = Doc.CreateElement(XML_SpecialSoftware);
					SpecialSoftwareNode.InnerText = this._SpecialSoftware;
					Root.AppendChild(SpecialSoftwareNode);
				}

				// The root is attached after all its children are built, then the document is
				// written to ConfigFileName.
				Doc.AppendChild(Root);

				Doc.Save(UTConfigurationOLD.ConfigFileName());
			}
		}
		/// <summary>
		/// Turns converter text such as "Lime" back into a Color. It throws when the converter does
		/// not recognise the text.
		/// </summary>
		public Color ParseColor(string Data)
		{
			return (Color)UTConfigurationOLD._ColorConverter.ConvertFromString(Data);
		}
	}
}
