using ElveTec.Serialization;


namespace Upgrader
{
    /// <summary>
    /// A single mark/event on a media track.
    /// </summary>
    [CESSSerializable]
    public class UTMediaMark : System.IComparable
    {
        // Timestamp when the mark event occurs.
        [CESSName("TimeStamp")]
        private double _Timestamp;

        // Note used for display.
        [CESSName("Note")]
        private string _Note;

        // Mark action.
        [CESSName("Action")]
        private UTMediaMarkAction _Action;

        // Sub action.
        [CESSName("SubAction")]
        private int _SubAction;

        // Image for the mark.
        [CESSName("Image")]
        private string _Image;


        /// <summary>
        /// Timestamp of the event.
        /// </summary>
        public double Timestamp
        {
            get { return _Timestamp; }
            set { _Timestamp = value; }
        }

        /// <summary>
        /// Note used for display.
        /// </summary>
        public string Note
        {
            get { return _Note; }
            set { _Note = value; }
        }

        /// <summary>
        /// Action that is taken.
        /// </summary>
        public UTMediaMarkAction Action
        {
            get { return _Action; }
            set { _Action = value; }
        }

        /// <summary>
        /// Sub-action byte. This is used for volume and DMX actions.
        /// </summary>
        public int ActionSub
        {
            get { return _SubAction; }
            set { _SubAction = value; }
        }

        /// <summary>
        /// Image for the mark.
        /// </summary>
        public string Image
        {
            get { return _Image; }
            set { _Image = value; }
        }

        /// <summary>
        /// Initializes a new UTMediaMark object and sets the necessary
        /// fields to some sort of default to avoid null reference errors.
        /// </summary>
        public UTMediaMark()
        {
            _Note = string.Empty;
            _Action = UTMediaMarkAction.Pause;
            _Image = string.Empty;
        }


        public override string ToString()
        {
            return string.Format("Time: {0} Action: {1}", _Timestamp, _Action);
        }


        #region IComparable Members

        public int CompareTo(object obj)
        {
            UTMediaMark ObjMark = (UTMediaMark)obj;
            int Result = _Timestamp.CompareTo(ObjMark._Timestamp);

            if (Result == 0) {
                return -_Action.CompareTo(ObjMark._Action);
            } else {
                return Result;
            }
        }
        #endregion
   }
}
