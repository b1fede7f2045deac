/*
 * Holds the same two remote actions as the CESS-based button but stores them in XML, as a
 * UT_RemoteButton element whose Playing and NonPlaying children carry each action's integer value.
 */
using System;
using System.Xml;

namespace Upgrader
{
	public class UTRemoteButtonOLD
	{
		private const string XML_Node = "UT_RemoteButton";
		private const string XML_Playing = "Playing";
		private const string XML_NonPlaying = "NonPlaying";

		private UTRemoteAction _Playing;
		private UTRemoteAction _NonPlaying;

		public UTRemoteAction Playing
		{
			get { return this._Playing; }
			set { this._Playing = value; }
		}
		public UTRemoteAction NonPlaying
		{
			get { return this._NonPlaying; }
			set { this._NonPlaying = value; }
		}

		public UTRemoteButtonOLD()
		{
			this._Playing = UTRemoteAction.Pause;
			this._NonPlaying = UTRemoteAction.Play;
		}
		public UTRemoteButtonOLD(UTRemoteAction Playing, UTRemoteAction NonPlaying)
		{
			this._Playing = Playing;
			this._NonPlaying = NonPlaying;
		}



		/// <summary>
		/// Creates the element from the given document but does not attach it; the caller must
		/// append the returned node.
		/// </summary>
		public XmlNode ToXMLNode(XmlDocument Doc)
		{
			XmlNode Node = Doc.CreateElement(XML_Node);
			XmlNode PlayingNode = Doc.CreateElement(XML_Playing);
			PlayingNode.InnerText = ((int)this._Playing).ToString();
			Node.AppendChild(PlayingNode);
			XmlNode NonPlayingNode = Doc.CreateElement(XML_NonPlaying);
			NonPlayingNode.InnerText = ((int)this._NonPlaying).ToString();
			Node.AppendChild(NonPlayingNode);
			return Node;
		}

		/// <summary>
		/// Starts from the defaults Pause and Play, so a node with another name, or one lacking a
		/// child, keeps them. For example, a UT_RemoteButton holding only Playing 3 yields Playing
		/// (UTRemoteAction)3 and NonPlaying Play. Non-numeric text makes int.Parse throw.
		/// </summary>
		public static UTRemoteButtonOLD FromXML(XmlNode Node)
		{
			UTRemoteButtonOLD Button = new UTRemoteButtonOLD();
			if (Node.Name.Equals(XML_Node))
			{
				foreach (XmlNode SubNode in Node.ChildNodes)
				{
					switch (SubNode.Name)
					{
						case XML_Playing:
							Button.Playing = (UTRemoteAction)int.Parse(SubNode.InnerText);
							break;

						case XML_NonPlaying:
							Button.NonPlaying = (UTRemoteAction)int.Parse(SubNode.InnerText);
							break;
					}
				}
			}

			return Button;
		}
	}
}
