/*
 * Converts one per-track settings file. It loads the old XML form and moves the file to the backup
 * path, first deleting any earlier backup there and creating its folder if needed. It then saves a
 * new-format file at the original path holding the marks and six settings. On any error the
 * original is copied back from the backup when it is missing.
 */
using System.IO;

namespace Upgrader
{
    public static class UpgraderHelper
    {
        public static void ConvertAdvancedSettingsFile(string FileName, string BackupFile)
        {
            try
            {                
                UTMediaXML Config = new UTMediaXML(FileName);
                Config.Load();

                // Backup and remove the original file.                
                if (File.Exists(BackupFile)) { File.Delete(BackupFile); }
                if (!Directory.Exists(Path.GetDirectoryName(BackupFile))) { Directory.CreateDirectory(Path.GetDirectoryName(BackupFile)); }
                // Moving before saving frees the original path for the new file.
                File.Move(FileName, BackupFile);

                // Create the new file.
                UTMediaConfig NewFile = new UTMediaConfig();
                NewFile.Marks = Config.Marks;
                NewFile.Settings.AutoPlayNext = Config.Settings.AutoPlayNext;
                NewFile.Settings.AutoPlayThis = Config.Settings.AutoPlayThis;
                NewFile.Settings.Fade = Config.Settings.Fade;
                NewFile.Settings.FadePlayNext = Config.Settings.FadePlayNext;
                NewFile.Settings.Note = Config.Settings.Note;
                NewFile.Settings.Volume = Config.Settings.Volume;

                NewFile.Save(FileName);
            }
            catch
            {
                // Put the original file back when the new one couldn't be made.
                if (!File.Exists(FileName) && File.Exists(BackupFile)) { File.Copy(BackupFile, FileName); }
            }            
        }
    }
}
