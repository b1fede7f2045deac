/*
 * Runs as an installer step that moves a user's data from the old layout to the new one. Install
 * loads the old configuration, copies the license key into a time-stamped backup folder under My
 * Documents, and copies a legacy-valid key into the application data store. It then converts the
 * main configuration to an .xml file and walks the Library folder, converting each .xml file.
 * BackupLibrary must run first because it sets the two folder paths that later steps use to map
 * each original file to its backup by string replacement.
 */
using ElveTec.Licensing;
using ElveTec.Licensing.KeyStore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;

namespace Upgrader
{
    /// <summary>
    /// RunInstaller(true) lets installer tools find this class and call Install.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class Upgrader : Installer
    {
        private string _BackupFolder;
        /// <summary>
        /// Each backup path is built by replacing this prefix with _BackupFolder.
        /// </summary>
        private string _OriginalFolder;

        public override void Install(IDictionary stateSaver)
        {
            try
            {                
                // The returned object is discarded, but if loading throws, the catch skips every
                // step including the backup.
                UTConfigurationOLD.Load();

                // BackupLibrary sets both folder fields read by the two conversions that follow; a
                // throw here skips the rest of this block.
                BackupLibrary();
                ConvertLicense();
                ConvertConfig();                

                // This is the Library subfolder of the folder held in _OriginalFolder, so the
                // prefix replacement in ConvertAdvancedSettings matches.
                ConvertAdvancedSettings(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MediaStar"), "Library"));
            }
            catch
            {
                // Really do nothing.
            }

            // Ensure that the license is fully upgraded.
            try
            {
                // Update license.
                UpdateLicense();
            }
            catch { }
        }
        private void BackupLibrary()
        {
            // Create the backup folder.
            string FolderName = string.Format("MediaStar Backup {0} {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString());
            // Replaces characters not allowed in file names: a time like 14:05:09 becomes
            // 14.05.09.
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                FolderName = FolderName.Replace(c, '.');
            }

            _OriginalFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MediaStar");
            _BackupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), FolderName);
            Directory.CreateDirectory(_BackupFolder);

            GenericLicensing orig = new GenericLicensing(new KeyStoreMyDocs("License.txt", "MediaStar"));
            // The backup key store gets the new folder's name where the original uses the original
            // folder name; assigning LicenseKey on it carries the key across.
            GenericLicensing backup = new GenericLicensing(new KeyStoreMyDocs("License.txt", FolderName));
            backup.LicenseKey = orig.LicenseKey;
        }

        /// <summary>
        /// Copies the key from the My Documents store to the application data store only when the
        /// old key passes IsLegacyValid; otherwise the new store is left as it was.
        /// </summary>
        private void ConvertLicense()
        {
            GenericLicensing OldLic = new GenericLicensing(new KeyStoreMyDocs("License.txt", "MediaStar"));
            GenericLicensing NewLic = new GenericLicensing(new KeyStoreAppData("License.txt", "MediaStar"));

            if (OldLic.IsLegacyValid()) { NewLic.LicenseKey = OldLic.LicenseKey; }
        }

        /// <summary>
        /// Runs in its own try even when conversion failed; a still legacy-valid application data
        /// key is replaced with one from GenerateLicenseKey.
        /// </summary>
        private void UpdateLicense()   
        {
            GenericLicensing NewLic = new GenericLicensing(new KeyStoreAppData("License.txt", "MediaStar"));
               
            if (NewLic.IsLegacyValid()) 
            { 
                NewLic.LicenseKey = NewLic.GenerateLicenseKey(); 
            }
        }

        private void ConvertConfig()
        {
            try
            {
                UTConfigurationOLD OldConfig = UTConfigurationOLD.Load();

                // Backup and remove the original config file.
                string BackupFileName = UTConfigurationOLD.ConfigFileName().Replace(_OriginalFolder, _BackupFolder);
                // The old file is moved out before the new one is built, so a later failure leaves
                // it only in the backup until the catch copies it back.
                File.Move(UTConfigurationOLD.ConfigFileName(), BackupFileName);

                UTConfigurationNew NewConfig = new UTConfigurationNew();                
                NewConfig.AudioImageHide = OldConfig.AudioImageHide;
                NewConfig.BackgroundColor = OldConfig.BackgroundColor;
                NewConfig.BackgroundImage = OldConfig.BackgroundImageFile;
                if (OldConfig.BackgroundUseImage) { NewConfig.BackgroundType = UTConfigurationBackgroundType.Image; } else { NewConfig.BackgroundType = UTConfigurationBackgroundType.Color; }
                NewConfig.CameraAlwaysOn = OldConfig.CameraAlwaysOn;
                NewConfig.CameraEnabled = OldConfig.CameraEnabled;
                NewConfig.CameraFadeIn = OldConfig.CameraFadeIn;
                NewConfig.CameraFadeOut = OldConfig.CameraFadeOut;
                NewConfig.CameraName = OldConfig.CameraName;
                NewConfig.CustomSoftware1 = OldConfig.CustomSoftware1;
                NewConfig.CustomSoftware2 = OldConfig.CustomSoftware2;

                // Maps old key indexes to Keys: A to Z take 0 to 25, D0 to D9 take 26 to 35, Space
                // takes 36 and F1 to F12 take 37 to 48, so old index 27 gives D1.
                List<Keys> KeyList = new List<Keys>();
                for (Keys Key = Keys.A; Key <= Keys.Z; Key++) { KeyList.Add(Key); }
                for (Keys Key = Keys.D0; Key <= Keys.D9; Key++) { KeyList.Add(Key); }
                KeyList.Add(Keys.Space);
                for (Keys Key = Keys.F1; Key <= Keys.F12; Key++) { KeyList.Add(Key); }

                // An index below 0 or above 48 makes the indexer throw, and the key falls back to
                // A.
                try { NewConfig.CustomSoftware1Key = KeyList[OldConfig.CustomSoftware1Key]; }
                catch { NewConfig.CustomSoftware1Key = Keys.A; }

                try { NewConfig.CustomSoftware2Key = KeyList[OldConfig.CustomSoftware2Key]; }
                catch { NewConfig.CustomSoftware2Key = Keys.A; }

                NewConfig.FadeTime = OldConfig.FadeTime;
                NewConfig.FadeVideo = OldConfig.FadeVideo;
                NewConfig.KeypadAutoPlay = OldConfig.KeypadAutoPlay;
                NewConfig.KeypadFade = OldConfig.KeypadFade;
                NewConfig.KeypadPositionSave = OldConfig.KeypadPositionSave;
                NewConfig.LastPlaylist = OldConfig.LastPlaylist;
                NewConfig.LastPlaylistTrack = OldConfig.LastPlaylistTrack;
                NewConfig.LCDDisplay = OldConfig.LCDDisplay;
                NewConfig.MasterVolume = OldConfig.MasterVolume;
                NewConfig.PlaybackFieldBackColor = OldConfig.PlaybackFieldBackColor;
                NewConfig.PlaybackFieldForeColor = OldConfig.PlaybackFieldForeColor;
                NewConfig.PlaybackNonPlayingColor = OldConfig.PlaybackNonPlayingColor;
                NewConfig.PlaybackPlayingColor = OldConfig.PlaybackPlayingColor;
                NewConfig.PowerPointPresenter = OldConfig.PowerPointPresenter;
                // Passes Playing first and NonPlaying second to match the constructor; an old
                // array with fewer than six entries throws and sends the whole conversion to the
                // catch.
                for (int i = 0; i < 6; i++) { NewConfig.RemoteButton[i] = new UTRemoteButtonNew(OldConfig.RemoteButton[i].Playing, OldConfig.RemoteButton[i].NonPlaying); }
                NewConfig.SpecialSoftware = OldConfig.SpecialSoftware;

                // The new file takes the old file's path with an .xml extension, in the original
                // folder.
                string NewConfigFile = Path.ChangeExtension(UTConfigurationOLD.ConfigFileName(), ".xml");
                NewConfig.Save(NewConfigFile);
            }
            catch
            {
                // Put the original config file back when the new one couldn't be made.
                string BackupFileName = UTConfigurationOLD.ConfigFileName().Replace(_OriginalFolder, _BackupFolder);
                // Restores only when the original path is empty and a backup exists, so a failure
                // before the move changes nothing.
                if (!File.Exists(UTConfigurationOLD.ConfigFileName()) && File.Exists(BackupFileName)) { File.Copy(BackupFileName, UTConfigurationOLD.ConfigFileName()); }
            }
        }

        /// <summary>
        /// Converts every subfolder before this folder's .xml files. A failure on one file is
        /// swallowed and the loop goes on, but an error listing a folder reaches Install's catch.
        /// </summary>
        private void ConvertAdvancedSettings(string Folder)
        {
            foreach (string Subfolder in Directory.GetDirectories(Folder))
            {
                ConvertAdvancedSettings(Subfolder);
            }

            foreach (string FileName in Directory.GetFiles(Folder, "*.xml"))
            {
                try
                {                                        
                    string BackupFileName = FileName.Replace(_OriginalFolder, _BackupFolder);         
                    UpgraderHelper.ConvertAdvancedSettingsFile(FileName, BackupFileName);
                }
                catch
                {
                }
            }
        }
    }
}
