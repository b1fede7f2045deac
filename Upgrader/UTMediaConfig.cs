/*
 * Defines the data held in a media configuration: a list of UTMediaMark entries plus one
 * UTMediaSettings object, each exposed through plain get/set properties and tagged with a CESSName
 * attribute that gives the stored key.
 */
using System.Collections.Generic;

using ElveTec.Serialization;

namespace Upgrader
{
	[CESSSerializable]
	[CESSBaseName("MediaConfig")]
	public sealed class UTMediaConfig : CESSBase
	{
		[CESSName("Marks")]
		private List<UTMediaMark> _Marks;
		[CESSName("Settings")]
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

		/// <summary>
		/// Starts with an empty mark list and default settings, so a fresh config returns null from
		/// Marks or Settings only if a caller later assigns null.
		/// </summary>
		public UTMediaConfig()
			: base()
		{
			this._Marks = new List<UTMediaMark>();
			this._Settings = new UTMediaSettings();
		}
	}

	[CESSSerializable]
	public class UTMediaSettings
	{
		[CESSName("Fade")]
		private bool _Fade;
		[CESSName("FadePlayNext")]
		private bool _FadePlayNext;
		[CESSName("AutoPlayThis")]
		private bool _AutoPlayThis;
		[CESSName("AutoPlayNext")]
		private bool _AutoPlayNext;
		[CESSName("Volume")]
		private double _Volume;
		[CESSName("Note")]
		private string _Note;

		public bool Fade
		{
			get { return this._Fade; }
			set { this._Fade = value; }
		}
		public bool FadePlayNext
		{
			get { return this._FadePlayNext; }
			set { this._FadePlayNext = value; }
		}

		public bool AutoPlayThis
		{
			get { return this._AutoPlayThis; }
			set { this._AutoPlayThis = value; }
		}
		public bool AutoPlayNext
		{
			get { return this._AutoPlayNext; }
			set { this._AutoPlayNext = value; }
		}

		public double Volume
		{
			get { return this._Volume; }
			set { this._Volume = value; }
		}

		public string Note
		{
			get { return this._Note; }
			set { this._Note = value; }
		}

		/// <summary>
		/// Fade starts true and Volume at 1.0; the other flags stay false and Note stays null.
		/// </summary>
		public UTMediaSettings()
		{
			this._Fade = true;
			this._Volume = 1.0;
		}
	}
}
