// Stand-in for DirectShowLib's file and device sources (see DsTypes.cs): what a file's RIFF headers, or a capture
// device, give to the graph.
using System;
using System.IO;
using System.Text;

namespace DirectShowLib
{
    internal sealed class MediaSource
    {
        public double Duration;
        public bool HasVideo;
        public int Width;
        public int Height;
        public double FrameTime;
        public long FrameCount;
        public bool HasAudio;
        public WaveFormatEx AudioFormat;
        public byte[] AudioData;

        public static MediaSource Capture(int Width, int Height)
        {
            MediaSource Media = new MediaSource();
            Media.HasVideo = true;
            Media.Width = Width;
            Media.Height = Height;
            // Every capture source runs at a fixed 30 frames a second with no end, whatever the
            // device, whereas a real capture filter offers the formats its device supports.
            Media.FrameTime = 1 / 30.0;
            Media.FrameCount = long.MaxValue;
            Media.Duration = double.PositiveInfinity;
            return Media;
        }

        /// <summary>
        /// Reads a WAVE file of 16-bit PCM or an AVI file's headers; null for any other or unreadable file.
        /// </summary>
        public static MediaSource FromFile(string FileName)
        {
            try
            {
                using (BinaryReader Reader = new BinaryReader(File.OpenRead(FileName)))
                {
                    if (ReadTag(Reader) != "RIFF")
                        return null;
                    Reader.ReadInt32();
                    string Form = ReadTag(Reader);
                    MediaSource Media = new MediaSource();
                    bool Header = false;

                    // Only headers are read: an AVI's movi frame data is skipped and its audio is
                    // never loaded, where DirectShow's AVI splitter would deliver both.
                    while (Reader.BaseStream.Position + 8 <= Reader.BaseStream.Length)
                    {
                        string Chunk = ReadTag(Reader);
                        int Size = Reader.ReadInt32();
                        long Next = Reader.BaseStream.Position + Size + (Size & 1);

                        if (Chunk == "LIST")
                        {
                            string List = ReadTag(Reader);
                            if (List == "hdrl" || List == "strl")
                                continue;
                        }
                        else if (Form == "WAVE" && Chunk == "fmt ")
                        {
                            Media.AudioFormat = new WaveFormatEx();
                            Media.AudioFormat.wFormatTag = Reader.ReadInt16();
                            Media.AudioFormat.nChannels = Reader.ReadInt16();
                            Media.AudioFormat.nSamplesPerSec = Reader.ReadInt32();
                            Media.AudioFormat.nAvgBytesPerSec = Reader.ReadInt32();
                            Media.AudioFormat.nBlockAlign = Reader.ReadInt16();
                            Media.AudioFormat.wBitsPerSample = Reader.ReadInt16();
                        }
                        else if (Form == "WAVE" && Chunk == "data")
                        {
                            Media.AudioData = Reader.ReadBytes(Size);
                        }
                        else if (Form == "AVI " && Chunk == "avih")
                        {
                            Header = true;
                            Media.HasVideo = true;
                            Media.FrameTime = Reader.ReadInt32() / 1000000.0;
                            Reader.ReadBytes(12);
                            Media.FrameCount = Reader.ReadInt32();
                            Reader.ReadBytes(12);
                            Media.Width = Reader.ReadInt32();
                            Media.Height = Reader.ReadInt32();
                            Media.Duration = Media.FrameCount * Media.FrameTime;
                        }
                        else if (Form == "AVI " && Chunk == "strh")
                        {
                            Media.HasAudio |= ReadTag(Reader) == "auds";
                        }
                        Reader.BaseStream.Position = Next;
                    }

                    if (Form == "WAVE" && Media.AudioFormat != null && Media.AudioData != null
                        && Media.AudioFormat.wFormatTag == 1 && Media.AudioFormat.wBitsPerSample == 16 && Media.AudioFormat.nAvgBytesPerSec > 0)
                    {
                        Media.HasAudio = true;
                        Media.Duration = Media.AudioData.Length / (double)Media.AudioFormat.nAvgBytesPerSec;
                        return Media;
                    }
                    return Header ? Media : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string ReadTag(BinaryReader Reader)
        {
            return Encoding.ASCII.GetString(Reader.ReadBytes(4));
        }
    }
}
