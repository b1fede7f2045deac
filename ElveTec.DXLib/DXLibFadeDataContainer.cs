using System;
using System.Collections.Generic;

namespace ElveTec.DXLib
{
    /// <summary>
    /// Contains a list of fade data for a given target value
    /// </summary>
    internal sealed class DXLibFadeDataContainer
    {
        /// <summary>
        /// The target value to move to
        /// </summary>
        private float _Target;

        /// <summary>
        /// The list of fade data
        /// </summary>
        private IEnumerable<DXLibFadeData> _FadeData;

        /// <summary>
        /// Gets the target value to move to
        /// </summary>
        public float Target
        {
            get
            {
                return _Target;
            }
        }

        /// <summary>
        /// Gets the list of fade data
        /// </summary>
        public IEnumerable<DXLibFadeData> FadeData
        {
            get
            {
                return _FadeData;
            }
        }

        /// <summary>
        /// Constructs a new DXLibFadeDataContainer
        /// </summary>
        /// <param name="Target">Value to move to</param>
        /// <param name="FadeData">Ranges to move from</param>
        public DXLibFadeDataContainer(float Target, IEnumerable<DXLibFadeData> FadeData)
        {
            _FadeData = FadeData;
            _Target = Target;
            ValidateRanges();
        }

        /// <summary>
        /// Validates that the ranges provided completely cover the spectrum from 0 to 1
        /// </summary>
        private void ValidateRanges()
        {
            // We want to order so that the next lowest max is at the start 
            List<DXLibFadeData> SortedFadeData = new List<DXLibFadeData>(_FadeData);
            SortedFadeData.Sort(CompareFadeData);

            // For each fade data if it's minimal extend other wise it's a 'dead zone'
            float Last = 0.0f;
            foreach (DXLibFadeData FD in SortedFadeData)
            {
                if (FD.Min <= Last)
                    Last = FD.Max;
            }

            if (Last != 1.0f)
                throw new Exception("Fade data does not cover all values!");
        }

        /// <summary>
        /// Comparison function for the data so we can sort
        /// </summary>
        /// <param name="Data1">Range 1 to compare</param>
        /// <param name="Data2">Range 2 to compare</param>
        /// <returns>0 if they are equal</returns>
        private static int CompareFadeData(DXLibFadeData Data1, DXLibFadeData Data2)
        {
            // We're going to sort on lowest MAXIMUM values first
            return Data1.Max.CompareTo(Data2.Max);
        }
    }
}
