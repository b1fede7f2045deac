namespace Upgrader
{
    /// <summary>
    /// The set of actions for the custom software remote.
    /// </summary>
    public enum UTRemoteAction
    {
        /// <summary>
        /// Represents the pause media command.
        /// </summary>
        Pause,
        /// <summary>
        /// Represents the play media command.
        /// </summary>
        Play,
        /// <summary>
        /// Represents the fade (pause + fade) command.
        /// </summary>
        Fade,
        /// <summary>
        /// Represents the next media command.
        /// </summary>
        Next,
        /// <summary>
        /// Represents the previous media command.
        /// </summary>
        Previous,
        /// <summary>
        /// Represents the volume up command.
        /// </summary>
        VolUp,
        /// <summary>
        /// Represents the volume down command.
        /// </summary>
        VolDown,
        /// <summary>
        /// Represents the reset volume command.
        /// </summary>
        VolReset,
        /// <summary>
        /// Represents the play 01 command. 
        /// </summary>
        Keypad01
    }
}
