/*
 * Reads and writes a media settings file in XML. The constructor only stores the path, Load
 * replaces Marks and Settings with what it parses from that file, and Save writes the current
 * Marks and Settings back to the same path. Settings values sit as direct children of a UT_Media
 * root, and each mark is a Mark element inside a Marks element. Marks and Settings stay null until
 * Load runs or a caller assigns them, and Save dereferences both.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Upgrader
{
	public class UTMediaXML
	{
		private const string XML_RootNode = "UT_Media";
		private const string XML_MediaFade = "Fade";
		private const string XML_MediaFadePlayNext = "FadePlayNext";
		private const string XML_MediaAutoPlayThis = "AutoPlayThis";
		private const string XML_MediaAutoPlayNext = "AutoPlayNext";
		private const string XML_MediaVolume = "Volume";
		private const string XML_MediaNote = "Note";

		private const string XML_MarksNode = "Marks";
		private const string XML_MarkNode = "Mark";
		private const string XML_MarkTime = "Time";
		private const string XML_MarkAction = "Action";
		private const string XML_MarkActionSub = "ActionSub";
		private const string XML_MarkImage = "Image";
		private const string XML_MarkNote = "Note";



		private string _Filename;
		private List<UTMediaMark> _Marks;
		private UTMediaSettings _Settings;

		public List<UTMediaMark> Marks
		{
			get { return this._Marks; }
			set { this._Marks = value; }
		}
		public UTMediaSettings Settings
		{
			get { return this._Settings; }
			set { this._Settings = value; }
		}



		public UTMediaXML(string Filename)
		{
			this._Filename = Filename;
		}
		/// <summary>
		/// Throws if the file is missing or not well-formed, or if a recognised element holds text
		/// that bool.Parse, double.Parse or int.Parse rejects. Elements are matched by name, so
		/// their order does not matter and unknown ones are skipped. For example, a UT_Media root
		/// holding Volume 0.5 and one Mark with Time 12.5 yields Settings.Volume 0.5 and a single
		/// mark with Timestamp 12.5.
		/// </summary>
		public void Load()
		{
			// Fresh objects are created before reading, so a file with a different root element
			// leaves an empty mark list and default settings rather than earlier data.
			this._Marks = new List<UTMediaMark>();
			this._Settings = new UTMediaSettings();

			XmlDocument Doc = new XmlDocument();
			// With no resolver, external DTDs or entities referenced by the file are not fetched.
			Doc.XmlResolver = null;
			Doc.Load(this._Filename);
			if (Doc.DocumentElement.Name.Equals(XML_RootNode))
			{
				foreach (XmlNode SubNode in Doc.DocumentElement.ChildNodes)
				{
					switch (SubNode.Name)
					{
						case XML_MediaFade:
							this._Settings.Fade = bool.Parse(SubNode.InnerText);
							break;

						case XML_MediaFadePlayNext:
							this._Settings.FadePlayNext = bool.Parse(SubNode.InnerText);
							break;

						case XML_MediaAutoPlayThis:
							this._Settings.AutoPlayThis = bool.Parse(SubNode.InnerText);
							break;

						case XML_MediaAutoPlayNext:
							this._Settings.AutoPlayNext = bool.Parse(SubNode.InnerText);
							break;

						case XML_MediaVolume:
							this._Settings.Volume = double.Parse(SubNode.InnerText);
							break;

						case XML_MediaNote:
							this._Settings.Note = SubNode.InnerText;
							break;

						case XML_MarksNode:
							foreach (XmlNode MarksSubNode in SubNode.ChildNodes)
							{
								// Children other than Mark are ignored; a Mark lacking some child
								// keeps whatever a new UTMediaMark holds for that field.
								if (MarksSubNode.Name.Equals(XML_MarkNode))
								{
									UTMediaMark Mark = new UTMediaMark();
									foreach (XmlNode MarkNode in MarksSubNode.ChildNodes)
									{
										switch (MarkNode.Name)
										{
											case XML_MarkTime:
												Mark.Timestamp = double.Parse(MarkNode.InnerText);
												break;

											case XML_MarkAction:
												// The stored integer is cast straight to the enum,
												// matching Save, which writes the action as its
												// integer value.
												Mark.Action = (UTMediaMarkAction)int.Parse(MarkNode.InnerText);
												break;

											case XML_MarkActionSub:
												Mark.ActionSub = int.Parse(MarkNode.InnerText);
												break;

											case XML_MarkImage:
												Mark.Image = MarkNode.InnerText;
												break;

											case XML_MarkNote:
												Mark.Note = MarkNode.InnerText;
												break;
										}
									}

									this._Marks.Add(Mark);
								}
							}
							break;
					}
				}
			}
		}
		/// <summary>
		/// Builds a new document each time and overwrites the file, writing the settings first and
		/// then every mark with all five children, the form Load reads back.
		/// </summary>
		public void Save()
		{
			XmlDocument Doc = new XmlDocument();
			XmlNode Root = Doc.CreateElement(XML_RootNode);

			XmlNode Fade = Doc.CreateElement(XML_MediaFade);
			Fade.InnerText = this._Settings.Fade.ToString();
			XmlNode FadePlayNext = Doc.CreateElement(XML_MediaFadePlayNext);
			FadePlayNext.InnerText = this._Settings.FadePlayNext.ToString();

			XmlNode AutoPlayThis = Doc.CreateElement(XML_MediaAutoPlayThis);
			AutoPlayThis.InnerText = this._Settings.AutoPlayThis.ToString();
			XmlNode AutoPlayNext = Doc.CreateElement(XML_MediaAutoPlayNext);
			AutoPlayNext.InnerText = this._Settings.AutoPlayNext.ToString();

			XmlNode Volume = Doc.CreateElement(XML_MediaVolume);
			// ToString here and double.Parse in Load both use the current culture's number format.
			Volume.InnerText = this._Settings.Volume.ToString();

			XmlNode Note = Doc.CreateElement(XML_MediaNote);
			Note.InnerText = this._Settings.Note;

			Root.AppendChild(Fade);
			Root.AppendChild(FadePlayNext);
			Root.AppendChild(AutoPlayThis);
			Root.AppendChild(AutoPlayNext);
			Root.AppendChild(Volume);
			Root.AppendChild(Note);

			XmlNode Marks = Doc.CreateElement(XML_MarksNode);
			foreach (UTMediaMark Item in this._Marks)
			{
				XmlNode MarkNode = Doc.CreateElement(XML_MarkNode);
				XmlNode TimeNode = Doc.CreateElement(XML_MarkTime);
				TimeNode.InnerText = Item.Timestamp.ToString();
				XmlNode ActionNode = Doc.CreateElement(XML_MarkAction);
				ActionNode.InnerText = ((int)Item.Action).ToString();
				XmlNode ActionSubNode = Doc.CreateElement(XML_MarkActionSub);
				ActionSubNode.InnerText = Item.ActionSub.ToString();
				XmlNode ImageNode = Doc.CreateElement(XML_MarkImage);
				ImageNode.InnerText = Item.Image;
				XmlNode NoteNode = Doc.CreateElement(XML_MarkNote);
				NoteNode.InnerText = Item.Note;

				MarkNode.AppendChild(TimeNode);
				MarkNode.AppendChild(ActionNode);
				MarkNode.AppendChild(ActionSubNode);
				MarkNode.AppendChild(ImageNode);
				MarkNode.AppendChild(NoteNode);
				Marks.AppendChild(MarkNode);
			}
			Root.AppendChild(Marks);

			Doc.AppendChild(Root);
			Doc.Save(this._Filename);
		}
		/// <summary>
		/// Only drops the path and data references, so Marks and Settings read null afterwards.
		/// </summary>
		public void Dispose()
		{
			this._Filename = null;
			this._Marks = null;
			this._Settings = null;
		}
	}
}
