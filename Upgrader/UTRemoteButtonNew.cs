/*
 * Holds two remote actions for one button, stored by CESS under the keys PlayingAction and
 * NonPlayingAction; the parameterless constructor defaults them to Pause and Play.
 */
using ElveTec.Serialization;

namespace Upgrader
{
	[CESSSerializable]
	public class UTRemoteButtonNew
	{
		[CESSName("PlayingAction")]
		private UTRemoteAction _Playing;
		[CESSName("NonPlayingAction")]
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

		public UTRemoteButtonNew()
		{
			this._Playing = UTRemoteAction.Pause;
			this._NonPlaying = UTRemoteAction.Play;
		}
		public UTRemoteButtonNew(UTRemoteAction Playing, UTRemoteAction NonPlaying)
		{
			this._Playing = Playing;
			this._NonPlaying = NonPlaying;
		}
	}
}
