/*
 * Writes minimal RIFF media files for tests: a 16-bit PCM WAVE with real samples, and an AVI
 * holding only headers and an empty movi list. Both use WriteWaveFormat for the PCM format body.
 * Avi builds its header list in memory first, so the sizes written before that list can be taken
 * from its length.
 */
using System.IO;
using System.Text;

namespace ElveTec.Tests
{
    /// <summary>
    /// Writes the small RIFF media files that the DXLib tests play.
    /// </summary>
    internal static class MediaFiles
    {
        /// <summary>
        /// A 16-bit PCM WAVE file of the given interleaved samples.
        /// </summary>
        public static string Wav(string FileName, short Channels, int SampleRate, short[] Samples)
        {
            using (BinaryWriter Writer = new BinaryWriter(File.Create(FileName)))
            {
                Writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts every byte after this field: 4 for WAVE, 24 for the fmt
                // chunk, 8 for the data header, and 2 per sample, so 4 samples give 44.
                Writer.Write(36 + Samples.Length * 2);
                Writer.Write(Encoding.ASCII.GetBytes("WAVE"));
                WriteWaveFormat(Writer, Channels, SampleRate);
                Writer.Write(Encoding.ASCII.GetBytes("data"));
                Writer.Write(Samples.Length * 2);
                foreach (short Sample in Samples)
                    Writer.Write(Sample);
            }
            return FileName;
        }

        /// <summary>
        /// An AVI file of a video stream (its headers only), with an audio stream header when WithAudio is set.
        /// </summary>
        public static string Avi(string FileName, int Width, int Height, int Frames, int MicroSecPerFrame, bool WithAudio)
        {
            MemoryStream Headers = new MemoryStream();
            BinaryWriter Writer = new BinaryWriter(Headers);
            Writer.Write(Encoding.ASCII.GetBytes("hdrl"));
            Writer.Write(Encoding.ASCII.GetBytes("avih"));
            Writer.Write(56);
            // These 14 ints are the 56-byte AVI main header: microseconds per frame, three zeroed
            // fields, total frames, initial frames, stream count, buffer size, width, height and
            // four reserved.
            foreach (int Value in new int[] { MicroSecPerFrame, 0, 0, 0, Frames, 0, WithAudio ? 2 : 1, 0, Width, Height, 0, 0, 0, 0 })
                Writer.Write(Value);
            WriteStreamList(Writer, "vids", false);
            if (WithAudio)
                WriteStreamList(Writer, "auds", true);

            using (BinaryWriter File = new BinaryWriter(System.IO.File.Create(FileName)))
            {
                File.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size is 4 for AVI, 8 for the hdrl LIST header, the header bytes, and 12
                // for the empty movi LIST.
                File.Write((int)(4 + 8 + Headers.Length + 12));
                File.Write(Encoding.ASCII.GetBytes("AVI "));
                File.Write(Encoding.ASCII.GetBytes("LIST"));
                File.Write((int)Headers.Length);
                File.Write(Headers.ToArray());
                File.Write(Encoding.ASCII.GetBytes("LIST"));
                File.Write(4);
                File.Write(Encoding.ASCII.GetBytes("movi"));
            }
            return FileName;
        }

        private static void WriteStreamList(BinaryWriter Writer, string Type, bool Audio)
        {
            Writer.Write(Encoding.ASCII.GetBytes("LIST"));
            // The list size is 4 for strl plus the 64-byte strh chunk, with 24 more for the audio
            // strf chunk, so 68 or 92.
            Writer.Write(4 + 8 + 56 + (Audio ? 8 + 16 : 0));
            Writer.Write(Encoding.ASCII.GetBytes("strl"));
            Writer.Write(Encoding.ASCII.GetBytes("strh"));
            Writer.Write(56);
            Writer.Write(Encoding.ASCII.GetBytes(Type));
            // The 4-byte type and these 52 zero bytes fill the 56-byte stream header.
            Writer.Write(new byte[52]);
            if (Audio)
                WriteWaveFormat(Writer, 2, 44100, "strf");
        }

        private static void WriteWaveFormat(BinaryWriter Writer, short Channels, int SampleRate, string Chunk = "fmt ")
        {
            Writer.Write(Encoding.ASCII.GetBytes(Chunk));
            Writer.Write(16);
            Writer.Write((short)1);
            Writer.Write(Channels);
            Writer.Write(SampleRate);
            // Byte rate and block align assume 2 bytes per sample, so stereo at 44100 gives 176400
            // and 4.
            Writer.Write(SampleRate * Channels * 2);
            Writer.Write((short)(Channels * 2));
            Writer.Write((short)16);
        }
    }
}
