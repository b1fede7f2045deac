namespace Upgrader 
{ 
    /// <summary>
    /// The available mark actions.
    /// </summary>
    public enum UTMediaMarkAction
    {
        /// <summary>
        /// When this mark appears, the track is paused for a period of time.
        /// </summary>
        Pause,
        /// <summary>
        /// When this mark appears, the output signal is turned on for a period of time.
        /// </summary>
        OutputON,
        /// <summary>
        /// When this mark appears, the output signal is turned off for a period of time.
        /// </summary>
        OutputOFF, 
        /// <summary>
        /// The DMX action has been turned off.
        /// </summary>
        DMX,
        /// <summary>
        /// When this mark appears, the selected image will be displayed.
        /// </summary>
        ShowImage,
        /// <summary>
        /// When this mark appears, the currently displayed image will be hidden.
        /// </summary>
        HideImage,
        /// <summary>
        /// The volume action has been turned off.
        /// </summary>
        Volume,
        /// <summary>
        /// When this mark appears, the selected custom software window
        /// will be brought to the front.
        /// </summary>
        Custom1,
        /// <summary>
        /// When this mark appears, the selected custom software window
        /// will be brought to the front.
        /// </summary>
        Custom2,
        /// <summary>
        /// When this mark appears, playback is immediately halted until
        /// the user presses play.
        /// </summary>
        HardPause,
        /// <summary>
        /// When this mark appears, the specified camera will fade into view.
        /// </summary>
        ShowCamera,
        /// <summary>
        /// When this mark appears, the specified camera will fade out of view.
        /// </summary>
        HideCamera,
        /// <summary>
        /// When this mark appears, the note in this mark is displayed.
        /// </summary>
        Note
    }

    /// <summary>
    /// A general object to store the different items in a combobox or listbox.
    /// Used in the action list, and action combo box (adding marks).
    /// </summary>
    public class UTMediaMarkActionContainer
    {
        // Actual action type.
        private UTMediaMarkAction _Action;
        
        // String representation of the action.
        private string _String;


        /// <summary>
        /// Gets the internal action.
        /// </summary>
        public UTMediaMarkAction Action
        {
            get { return _Action; }
        }


        /// <summary>
        /// Creates a new MediaMarkAction from a specified action.
        /// </summary>
        /// <param name="Action">Action the item represents.</param>
        public UTMediaMarkActionContainer(UTMediaMarkAction Action)
        {
            _Action = Action;
            _String = Action.ToString();

            // Change the string to a "Pretty" format.
            switch (Action)
            {                           
                case UTMediaMarkAction.HardPause:    _String = "Hard Pause"; break;
                case UTMediaMarkAction.OutputON:     _String = "Output ON"; break;
                case UTMediaMarkAction.OutputOFF:    _String = "Output OFF"; break;
                case UTMediaMarkAction.ShowImage:    _String = "Show Image"; break;
                case UTMediaMarkAction.HideImage:    _String = "Hide Image"; break;
                case UTMediaMarkAction.ShowCamera:   _String = "Show Camera"; break;
                case UTMediaMarkAction.HideCamera:   _String = "Hide Camera"; break;
                case UTMediaMarkAction.DMX:          _String = "DMX Scene"; break;
                case UTMediaMarkAction.Custom1:      _String = "Software 1"; break;
                case UTMediaMarkAction.Custom2:      _String = "Software 2"; break;
                case UTMediaMarkAction.Note:         _String = "Note"; break;
                default: break;
            }
        }

        /// <summary>
        /// Pretty description of the action.
        /// </summary>
        /// <returns>String description of the action.</returns>
        public override string ToString()
        {
            return _String;
        }
    }
}
