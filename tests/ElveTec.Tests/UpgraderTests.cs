/*
 * Checks the Upgrader installer end to end. Each test builds a throwaway home holding old-format
 * data, runs Mono's installutil on the built Upgrader assembly with HOME pointed there, and
 * inspects the files left behind. Converted XML is checked through path and text pairs. An install
 * with no Config.cfg must leave the tree unchanged.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Upgrader;
using Xunit;

namespace ElveTec.Tests
{
    /// <summary>
    /// Runs the Upgrader through Mono's installutil on the old data of a made-up user.
    /// </summary>
    public class UpgraderTests
    {
        // The data folder that the Upgrader combines with Personal.
        private static readonly string _Data = Path.GetFileName(Path.GetDirectoryName(UTConfigurationOLD.ConfigFileName()));
        /// <summary>
        /// One media file sits in a subfolder, so conversion and backup are also checked below the
        /// top level.
        /// </summary>
        private static readonly string[] _MediaFiles = { Path.Combine("Library", "a.xml"), Path.Combine("Library", "Sub", "b.xml") };

        /// <summary>
        /// Returns the home folder, not the data folder. Background replaces the BackgroundUseImage
        /// element in Config.cfg, whose root element is named after the data folder.
        /// </summary>
        private static string MakeOldData(bool WithConfig, string Background = "<BackgroundUseImage>False</BackgroundUseImage>")
        {
            string Home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string Folder = Path.Combine(Home, _Data);
            Directory.CreateDirectory(Path.Combine(Folder, "Library", "Sub"));
            File.WriteAllText(Path.Combine(Folder, "License.txt"), "ABCD1234\n");
            foreach (string Media in _MediaFiles)
            {
                File.WriteAllText(Path.Combine(Folder, Media), "<UT_Media><Fade>False</Fade><Volume>0.5</Volume><Note>hi</Note><Marks><Mark><Time>12.5</Time>" +
                    "<Action>4</Action><ActionSub>2</ActionSub><Image>p.png</Image><Note>m1</Note></Mark></Marks></UT_Media>");
            }
            if (WithConfig)
            {
                // Six identical buttons are written, and the first test checks the sixth.
                string Button = "<UT_RemoteButton><Playing>3</Playing><NonPlaying>4</NonPlaying></UT_RemoteButton>";
                File.WriteAllText(Path.Combine(Folder, "Config.cfg"), "<" + _Data + "><BackgroundColor>Navy</BackgroundColor>" + Background +
                    "<PlaybackNonPlayingColor>128, 0, 64</PlaybackNonPlayingColor><FadeTime>3.5</FadeTime><MasterVolume>42</MasterVolume>" +
                    "<CustomSoftware1Key>37</CustomSoftware1Key><RemoteButtons>" + string.Concat(Enumerable.Repeat(Button, 6)) + "</RemoteButtons></" + _Data + ">");
            }
            return Home;
        }

        private static void RunInstallUtil(string Home)
        {
            // The built Upgrader.dll (CodeBase, as xunit shadow-copies), named from its folder:
            // installutil takes an argument that begins with '/' for an option.
            string Dll = new System.Uri(typeof(Upgrader.Upgrader).Assembly.CodeBase).LocalPath;
            ProcessStartInfo Info = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe " + Path.GetFileName(Dll));
            Info.WorkingDirectory = Path.GetDirectoryName(Dll);
            Info.UseShellExecute = false;
            // Pointing HOME at the throwaway folder makes Mono's Personal folder resolve there.
            // Removing XDG_CONFIG_HOME makes a config folder fall back to .config under it, which
            // the first test checks.
            Info.EnvironmentVariables["HOME"] = Home;
            Info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            using (Process Child = Process.Start(Info))
            {
                // The exit code is not read, so each test judges the run only by the files it
                // leaves.
                Child.WaitForExit();
            }
        }

        // Checks "Path=Text" pairs against the children of a document's root.
        private static void AssertValues(string FileName, params string[] Expected)
        {
            XmlDocument Doc = new XmlDocument();
            Doc.Load(FileName);
            foreach (string Pair in Expected)
            {
                // Expected text must hold no '=', because only Parts[1] is compared. A leading '/'
                // makes the path absolute, so it also checks the root name. A missing node throws
                // and fails the test.
                string[] Parts = Pair.Split('=');
                Assert.Equal(Parts[1], Doc.DocumentElement.SelectSingleNode(Parts[0]).InnerText);
            }
        }

        [Fact]
        public void InstallConvertsOldDataAndKeepsBackup()
        {
            string Home = MakeOldData(true);
            string Folder = Path.Combine(Home, _Data);
            RunInstallUtil(Home);

            // Exactly one folder named after the data folder plus " Backup " must exist.
            string Backup = Assert.Single(Directory.GetDirectories(Home, _Data + " Backup *"));
            Assert.True(File.Exists(Path.Combine(Backup, "Config.cfg")));
            Assert.Equal("ABCD1234", File.ReadAllText(Path.Combine(Backup, "License.txt")).Trim());
            Assert.False(File.Exists(Path.Combine(Folder, "Config.cfg")));
            // PlaybackBorderPlayingColor and CustomSoftware2Key are absent from Config.cfg, so
            // their expected values come from the Upgrader itself.
            AssertValues(Path.Combine(Folder, "Config.xml"), "BackgroundColor=Navy", "BackgroundType=Color", "PlaybackBorderNonPlayingColor=128, 0, 64",
                "PlaybackBorderPlayingColor=Lime", "FadeTime=3.5", "MasterVolume=42", "CustomSoftware1Key=F1", "CustomSoftware2Key=A",
                "RemoteButtons/*[6]/PlayingAction=Next", "RemoteButtons/*[6]/NonPlayingAction=Previous");
            foreach (string Media in _MediaFiles)
            {
                Assert.True(File.Exists(Path.Combine(Backup, Media)));
                // The old Time and ActionSub fields are expected under TimeStamp and SubAction.
                AssertValues(Path.Combine(Folder, Media), "/MediaConfig/Settings/Fade=False", "Settings/Volume=0.5", "Settings/Note=hi",
                    "Marks/*[1]/TimeStamp=12.5", "Marks/*[1]/Action=ShowImage", "Marks/*[1]/SubAction=2", "Marks/*[1]/Image=p.png");
            }
            // The license must not be copied into the config folder under the fake home.
            Assert.False(File.Exists(Path.Combine(Home, ".config", _Data, "License.txt")));
            Directory.Delete(Home, true);
        }

        [Fact]
        public void InstallConvertsConfigWhoseBackgroundImageIsGone()
        {
            // The image path does not exist, yet the conversion is expected to keep it and choose
            // the Image background type.
            string Home = MakeOldData(true, "<BackgroundUseImage>True</BackgroundUseImage><BackgroundImageFile>/gone/bg.png</BackgroundImageFile>");
            RunInstallUtil(Home);

            AssertValues(Path.Combine(Home, _Data, "Config.xml"), "BackgroundType=Image", "BackgroundImage=/gone/bg.png", "MasterVolume=42");
            Directory.Delete(Home, true);
        }

        [Fact]
        public void InstallWithoutOldConfigLeavesDataAsItWas()
        {
            string Home = MakeOldData(false);
            // Without Config.cfg, no entry may be added, removed or changed, which also rules out
            // a backup folder.
            string Before = Snapshot(Home);
            RunInstallUtil(Home);

            Assert.Equal(Before, Snapshot(Home));
            Directory.Delete(Home, true);
        }

        private static string Snapshot(string Home)
        {
            // Full paths are sorted so that enumeration order does not matter. Each file adds '='
            // and its text, so a change to either structure or content alters the string.
            return string.Join("\n", Directory.GetFileSystemEntries(Home, "*", SearchOption.AllDirectories).OrderBy(F => F)
                .Select(F => F + (File.Exists(F) ? "=" + File.ReadAllText(F) : "")));
        }
    }
}
