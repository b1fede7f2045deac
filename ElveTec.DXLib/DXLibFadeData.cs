namespace ElveTec.DXLib
{
    /// <summary>
    /// Class that represents a range of values to fade within and the length of time to do so
    /// </summary>
    public sealed class DXLibFadeData
    {
        /// <summary>
        /// The minimum value inclusive
        /// </summary>
        private float _Min;

        /// <summary>
        /// The maximum value inclusive
        /// </summary>
        private float _Max;

        /// <summary>
        /// The length of time to fade
        /// </summary>
        private int _Time;

        /// <summary>
        /// Gets the minimum value inclusive
        /// </summary>
        public float Min
        {
            get
            {
                return _Min;
            }
        }

        /// <summary>
        /// Gets the maximum value inclusive
        /// </summary>
        public float Max
        {
            get
            {
                return _Max;
            }
        }

        /// <summary>
        /// Gets the length of time to fade over
        /// </summary>
        public int Time
        {
            get
            {
                return _Time;
            }
        }

        /// <summary>
        /// Constructs a new DXLibFadeData
        /// </summary>
        /// <param name="Min">Minimum value inclusive</param>
        /// <param name="Max">Maximum value inclusive</param>
        /// <param name="Time">Length of time to fade</param>
        public DXLibFadeData(float Min, float Max, int Time)
        {
            _Min = Min;
            _Max = Max;
            _Time = Time;
        }

        /// <summary>
        /// Checks to see if the given value fits within the range of the fade data
        /// </summary>
        /// <param name="Value">Value to check</param>
        /// <returns>true if the value is contained within the range</returns>
        public bool Contains(float Value)
        {
            return (Value >= _Min && Value <= _Max);
        }

        /// <summary>
        /// A default range that fades over the entire spectrum
        /// </summary>
        public static DXLibFadeData Default = new DXLibFadeData(0.0f, 1.0f, 40);
    }
}
