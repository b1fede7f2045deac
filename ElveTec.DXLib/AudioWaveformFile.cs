/*
 * Reads and writes a binary waveform peak file with no header, made of fixed 8-byte records of
 * four 16-bit values each. The reader checks that the file exists when it is constructed, then
 * decodes whole records into a list. The writer replaces the file and writes each sample's four
 * fields in list order.
 */
using System.Collections.Generic;
using System.IO;

namespace ElveTec.DXLib
{
  public class DXLibAudioWaveformFileReader
  {
    private string _FileName = null;

    public DXLibAudioWaveformFileReader(string FileName)
    {
      if (!File.Exists(FileName))
      {
        throw new FileNotFoundException("Peak file not found", FileName);
      }
      _FileName = FileName;
    }

    public List<DXLibAudioWaveformSample> Read()
    {
      List<DXLibAudioWaveformSample> result = new List<DXLibAudioWaveformSample>();

      using (FileStream Stream = File.OpenRead(_FileName))
      {
        using (BinaryReader Reader = new BinaryReader(Stream))
        {
          // Only whole records are read: a 20-byte file gives two samples (positions 0 and 8,
          // since 16 > 12), its last 4 bytes are ignored, and an empty file gives an empty list.
          while (Stream.Position <= Stream.Length - 8)
          {
            result.Add(new DXLibAudioWaveformSample(Reader.ReadInt16(), Reader.ReadInt16(), Reader.ReadInt16(), Reader.ReadInt16()));
          }
        }
      }
      return result;
    }
  }

  public class DXLibAudioWaveformFileWriter
  {
    private string _FileName = null;

    public DXLibAudioWaveformFileWriter(string FileName)
    {
      _FileName = FileName;
    }

    public void Write(List<DXLibAudioWaveformSample> Samples)
    {
      // File.Create truncates any existing file, so the previous contents are replaced, not
      // appended to.
      using (FileStream Stream = File.Create(_FileName))
      {
        using (BinaryWriter Writer = new BinaryWriter(Stream))
        {
          foreach (DXLibAudioWaveformSample Sample in Samples)
          {
            // This field order is the record layout that Read decodes back, four values per
            // sample.
            Writer.Write(Sample.LeftMin);
            Writer.Write(Sample.LeftMax);
            Writer.Write(Sample.RightMin);
            Writer.Write(Sample.RightMax);
          }
        }
      }
    }
  }
}
