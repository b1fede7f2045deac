/*
 * Stores four 16-bit values, a minimum and a maximum for each of a left and a right channel, all
 * set at once by the constructor.
 */
namespace ElveTec.DXLib
{
    public struct DXLibAudioWaveformSample
    {
        public short LeftMin;
        public short LeftMax;
        public short RightMin;
        public short RightMax;

        public DXLibAudioWaveformSample(short LeftMin, short LeftMax, short RightMin, short RightMax)
        {
            this.LeftMin = LeftMin;
            this.LeftMax = LeftMax;
            this.RightMin = RightMin;
            this.RightMax = RightMax;
        }
    }
}
