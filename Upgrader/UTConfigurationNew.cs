/*
 * Holds the application settings in a newer serializable form. Each private field carries a
 * serialized name and gets its default from its initializer. Each property is a plain pass-through
 * with no checks, so any value a caller sets is stored as given. The constructor fills the six
 * remote buttons with defaults. The installer's ConvertConfig builds one of these, overwrites its
 * values from the old configuration, replaces all six buttons and then calls Save with an .xml
 * path.
 */
using System.Windows.Forms;

using ElveTec.Serialization;
using System.Drawing;

namespace Upgrader
{
    /// <summary>
    /// Records which of the three background settings is selected; choosing one does not clear the
    /// image, video or color fields.
    /// </summary>
    public enum UTConfigurationBackgroundType
    {
        Image,
        /// <summary>
        /// ConvertConfig never yields this value, since it maps the old yes-or-no image flag to
        /// Image or Color only.
        /// </summary>
        Video,
        Color
    }


    /// <summary>
    /// Stores the configuration data of the selected MediaStar configuration.
    /// </summary>
    [CESSSerializable]
    [CESSBaseName("MediaStarConfig")]
    public sealed class UTConfigurationNew : CESSBase
    {
        // Name of the background image file.
        [CESSName("BackgroundImage")]
        private string _BackgroundImage = string.Empty;

        // Name of the background video file.
        [CESSName("BackgroundVideo")]
        private string _BackgroundVideo = string.Empty;

        // Color of the background.
        [CESSName("BackgroundColor")]
        private Color _BackgroundColor = Color.Black;

        // Kind of background: image, video or color.
        [CESSName("BackgroundType")]
        private UTConfigurationBackgroundType _BackgroundType = UTConfigurationBackgroundType.Color;

        // Playing border color.
        [CESSName("PlaybackBorderPlayingColor")]
        private Color _PlaybackBorderPlayingColor = Color.Lime;

        // Nonplaying border color.
        [CESSName("PlaybackBorderNonPlayingColor")]
        private Color _PlaybackBorderNonPlayingColor = Color.Red;

        // Field back color.
        [CESSName("PlaybackBorderFieldBackColor")]
        private Color _PlaybackFieldBackColor = Color.Black;

        // Field fore color.
        [CESSName("PlaybackBorderFieldForeColor")]
        private Color _PlaybackFieldForeColor = Color.White;

        // If true, the LCD display is enabled.
        [CESSName("LCDDisplay")]
        private bool _LCDDisplay = false;

        // Fade time in seconds, which defaults to 1.8 seconds.
        [CESSName("FadeTime")]
        private double _FadeTime = 1.8;

        // True to fade video.
        [CESSName("FadeVideo")]
        private bool _FadeVideo = true;

        // Master MediaStar volume.
        [CESSName("MasterVolume")]
        private int _MasterVolume = 80;

        // If true, the MediaStar application should hide all images when audio only
        // tracks play.
        [CESSName("AutoImageHide")]
        private bool _AudioImageHide = true;

        // True to maintain real-time control of MediaStar using a PowerPoint
        // presenter remote.
        [CESSName("PowerPointPresenter")]
        private bool _PowerPointPresenter = false;

        // Custom software buttons/tags.
        [CESSName("CustomSoftware1")]
        private string _CustomSoftware1 = string.Empty;
        /// <summary>
        /// Second custom software entry; it starts empty like the first, and ConvertConfig copies
        /// the old string over it unchanged.
        /// </summary>
        [CESSName("CustomSoftware2")]
        private string _CustomSoftware2 = string.Empty;

        // Custom software keys.
        [CESSName("CustomSoftware1Key")]
        private Keys _CustomSoftware1Key = Keys.A;
        /// <summary>
        /// Defaults to Keys.A, the same as the first key, so both entries share a key until
        /// changed. ConvertConfig also falls back to Keys.A when an old index can't be looked up.
        /// </summary>
        [CESSName("CustomSoftware2Key")]
        private Keys _CustomSoftware2Key = Keys.A;

        // Camera settings.
        [CESSName("CameraName")]
        private string _CameraName = string.Empty;
        /// <summary>
        /// Enabled and always-on start false, while fade in and fade out start true; ConvertConfig
        /// copies each flag from the old configuration.
        /// </summary>
        [CESSName("CameraEnabled")]
        private bool _CameraEnabled = false;
        [CESSName("CameraAlwaysOn")]
        private bool _CameraAlwaysOn = false;
        [CESSName("CameraFadeIn")]
        private bool _CameraFadeIn = true;
        [CESSName("CameraFadeOut")]
        private bool _CameraFadeOut = true;

        // Remote Configuration.
        [CESSArraySize(6)]
        [CESSName("RemoteButtons")]
        private UTRemoteButtonNew[] _RemoteButton = new UTRemoteButtonNew[6];

        // Keypad
        [CESSName("KeypadFade")]
        private bool _KeypadFade = false;
        [CESSName("KeypadAutoPlay")]
        private bool _KeypadAutoPlay = false;
        /// <summary>
        /// Serialized as KeypadSavesPosition but exposed through the property KeypadPositionSave,
        /// so the names differ when searching.
        /// </summary>
        [CESSName("KeypadSavesPosition")]
        private bool _KeypadSavesPosition = false;

        // Kiosk Options.
        [CESSName("SpecialSoftware")]
        private string _SpecialSoftware = string.Empty;
        /// <summary>
        /// The last playlist name and track index default to empty and 0, and ConvertConfig copies
        /// both without checking that the track exists.
        /// </summary>
        [CESSName("LastPlaylist")]
        private string _LastPlaylist = string.Empty;
        [CESSName("LastPlaylistTrack")]
        private int _LastPlaylistTrack = 0;

        /// <summary>
        /// Creates a new UTConfiguration object and sets the remote options
        /// to the defaults.
        /// </summary>
        public UTConfigurationNew()
        {           
            // The first argument is the action while playing and the second is the action while
            // not playing, the same order ConvertConfig uses with Playing and NonPlaying. So
            // button 0 pauses during playback and plays when stopped, and button 1 fades during
            // playback and moves to the next item when stopped.
            _RemoteButton[0] = new UTRemoteButtonNew(UTRemoteAction.Pause, UTRemoteAction.Play);
            _RemoteButton[1] = new UTRemoteButtonNew(UTRemoteAction.Fade, UTRemoteAction.Next);
            // Buttons 2 to 5 do the same action in both states. The six slots match the array size
            // attribute of six and ConvertConfig's loop over six.
            _RemoteButton[2] = new UTRemoteButtonNew(UTRemoteAction.Previous, UTRemoteAction.Previous);
            _RemoteButton[3] = new UTRemoteButtonNew(UTRemoteAction.VolUp, UTRemoteAction.VolUp);
            _RemoteButton[4] = new UTRemoteButtonNew(UTRemoteAction.VolDown, UTRemoteAction.VolDown);
            _RemoteButton[5] = new UTRemoteButtonNew(UTRemoteAction.VolReset, UTRemoteAction.VolReset);
        }        

        #region "Background"

        public string BackgroundImage
        {
            get { return _BackgroundImage; }
            set { _BackgroundImage = value; }
        }

        public string BackgroundVideo
        {
            get { return _BackgroundVideo; }
            set { _BackgroundVideo = value; }
        }

        public Color BackgroundColor
        {
            get { return _BackgroundColor; }
            set { _BackgroundColor = value; }
        }

        /// <summary>
        /// Setting this leaves the stored image, video and color values as they were.
        /// </summary>
        public UTConfigurationBackgroundType BackgroundType
        {
            get { return _BackgroundType; }
            set { _BackgroundType = value; }
        }

        #endregion

        #region "PlaybackColors"

        /// <summary>
        /// The four playback colors default to lime while playing, red while not playing, a black
        /// field back and a white field fore. These property names drop the word Border that the
        /// field and serialized names keep.
        /// </summary>
        public Color PlaybackPlayingColor
        {
            get { return _PlaybackBorderPlayingColor; }
            set { _PlaybackBorderPlayingColor = value; }
        }

        public Color PlaybackNonPlayingColor
        {
            get { return _PlaybackBorderNonPlayingColor; }
            set { _PlaybackBorderNonPlayingColor = value; }
        }

        public Color PlaybackFieldBackColor
        {
            get { return _PlaybackFieldBackColor; }
            set { _PlaybackFieldBackColor = value; }
        }

        public Color PlaybackFieldForeColor
        {
            get { return _PlaybackFieldForeColor; }
            set { _PlaybackFieldForeColor = value; }
        }

        #endregion

        /// <summary>
        /// Seconds, defaulting to 1.8; with no range check, zero or negative values are stored as
        /// given.
        /// </summary>
        public double FadeTime
        {
            get { return _FadeTime; }
            set { _FadeTime = value; }
        }

        /// <summary>
        /// Defaults to 80 and is stored without clamping, so the old configuration's value passes
        /// through unchanged.
        /// </summary>
        public int MasterVolume
        {
            get { return _MasterVolume; }
            set { _MasterVolume = value; }
        }

        public bool LCDDisplay
        {
            get { return _LCDDisplay; }
            set { _LCDDisplay = value; }
        }

        public bool FadeVideo
        {
            get { return _FadeVideo; }
            set { _FadeVideo = value; }
        }

        public bool PowerPointPresenter
        {
            get { return _PowerPointPresenter; }
            set { _PowerPointPresenter = value; }
        }

        /// <summary>
        /// Backed by the field serialized as AutoImageHide rather than AudioImageHide; defaults to
        /// true.
        /// </summary>
        public bool AudioImageHide
        {
            get { return _AudioImageHide; }
            set { _AudioImageHide = value; }
        }

        #region "Keypad"

        public bool KeypadFade
        {
            get { return _KeypadFade; }
            set { _KeypadFade = value; }
        }

        public bool KeypadAutoPlay
        {
            get { return _KeypadAutoPlay; }
            set { _KeypadAutoPlay = value; }
        }

        public bool KeypadPositionSave
        {
            get { return _KeypadSavesPosition; }
            set { _KeypadSavesPosition = value; }
        }

        #endregion

        #region "Custom Software"

        public string CustomSoftware1
        {
            get { return _CustomSoftware1; }
            set { _CustomSoftware1 = value; }
        }

        public string CustomSoftware2
        {
            get { return _CustomSoftware2; }
            set { _CustomSoftware2 = value; }
        }

        /// <summary>
        /// Holds a Keys value directly, whereas the old configuration held an index that
        /// ConvertConfig turns into a Keys value through its key list.
        /// </summary>
        public Keys CustomSoftware1Key
        {
            get { return _CustomSoftware1Key; }
            set { _CustomSoftware1Key = value; }
        }

        public Keys CustomSoftware2Key
        {
            get { return _CustomSoftware2Key; }
            set { _CustomSoftware2Key = value; }
        }

        #endregion

        #region "Camera Settings"

        public bool CameraEnabled
        {
            get { return _CameraEnabled; }
            set { _CameraEnabled = value; }
        }

        public string CameraName
        {
            get { return _CameraName; }
            set { _CameraName = value; }
        }

        public bool CameraAlwaysOn
        {
            get { return _CameraAlwaysOn; }
            set { _CameraAlwaysOn = value; }
        }

        public bool CameraFadeIn
        {
            get { return _CameraFadeIn; }
            set { _CameraFadeIn = value; }
        }

        public bool CameraFadeOut
        {
            get { return _CameraFadeOut; }
            set { _CameraFadeOut = value; }
        }

        #endregion

        #region "Remote Configuration"

        /// <summary>
        /// Returns the array itself, which is how ConvertConfig replaces elements in place. The
        /// setter accepts any array, while the constructor and ConvertConfig both work with exactly
        /// six slots.
        /// </summary>
        public UTRemoteButtonNew[] RemoteButton
        {
            get { return _RemoteButton; }
            set { _RemoteButton = value; }
        }

        #endregion

        #region "Kiosk Options (Last Playlist)"

        public string SpecialSoftware
        {
            get { return _SpecialSoftware; }
            set { _SpecialSoftware = value; }
        }

        public string LastPlaylist
        {
            get { return _LastPlaylist; }
            set { _LastPlaylist = value; }
        }

        /// <summary>
        /// Defaults to 0 and accepts any integer.
        /// </summary>
        public int LastPlaylistTrack
        {
            get { return _LastPlaylistTrack; }
            set { _LastPlaylistTrack = value; }
        }

        #endregion
    }
}
