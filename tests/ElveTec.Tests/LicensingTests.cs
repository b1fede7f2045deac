/*
 * Checks the licensing code: GenericLicensing and DateLicensing over key stores, the key stores
 * themselves, the static DateLicense and GenericLicense helpers, and the date registration dialog.
 * The constructor points XDG_CONFIG_HOME and GenericLicense.LicenseFile into the test's temporary
 * folder, and Dispose restores both, so each test starts with no stored keys. Most checks build a
 * key or date, read it back, and then confirm that a key made for other input is refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElveTec.Licensing;
using ElveTec.Licensing.KeyStore;
using Microsoft.Win32;
using Xunit;

namespace ElveTec.Tests
{
    // Mono reads XDG_CONFIG_HOME for ApplicationData at each call: each test gets a throwaway one.
    public class LicensingTests : TempFolderTest
    {
        /// <summary>
        /// T names the product, B8 is a product key matching KeyPattern, and KeyPattern is two
        /// groups of four characters drawn from 16 letters and digits.
        /// </summary>
        const string T = "Trial", B8 = "BBBB-BBBB", KeyPattern = "^[BC4FGHQK9VRXY23M]{4}-[BC4FGHQK9VRXY23M]{4}$";
        /// <summary>
        /// Both fields are read when the instance is built, before the constructor body changes
        /// them, so they hold the values Dispose puts back.
        /// </summary>
        private string _OldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private string _OldLicenseFile = GenericLicense.LicenseFile;

        public LicensingTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _Folder);
            GenericLicense.LicenseFile = Path.Combine(_Folder, "License.txt");
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _OldConfig);
            GenericLicense.LicenseFile = _OldLicenseFile;
            base.Dispose();
        }

        [Fact]
        public void GenericLicensingRefusesWrongKeys()
        {
            var Licensing = new GenericLicensing(new KeyStoreAppData("Key.txt", T));
            Assert.Matches(KeyPattern, Licensing.GenerateProductKey());
            Assert.Matches(KeyPattern, Licensing.GenerateLegacyLicenseKey());
            // The generated product key differs from the fixed B8, so the license key made from B8
            // belongs to a different product key.
            Assert.NotEqual(B8, Licensing.GenerateProductKey());
            string Wrong = Licensing.GenerateLicenseKeyFromProductKey(B8);
            // A store with another name gives another license key for the same product key.
            Assert.NotEqual(Wrong, new GenericLicensing(new KeyStoreDummy("Other")).GenerateLicenseKeyFromProductKey(B8));
            Assert.False(Licensing.IsValid() || Licensing.IsLegacyValid());
            Licensing.LicenseKey = Wrong;
            // Neither a missing license key nor one made for B8 passes any check.
            Assert.False(Licensing.IsValid() || Licensing.IsValid(Wrong) || Licensing.IsLegacyValid());
        }

        [Fact]
        public void KeyStoresKeepTheLastKeyUntilDeleted()
        {
            // A fresh name per run keeps these stores from meeting keys left by other runs. The
            // finally block removes the documents folder and the registry key even when an
            // assertion fails, and DeleteSubKeyTree with false does not throw if the key is
            // absent.
            string Name = "LicTest" + Guid.NewGuid().ToString("N");
            try
            {
                foreach (var Store in new KeyStoreBase[] { new KeyStoreAppData("Key.txt", Name), new KeyStoreMyDocs("Key.txt", Name), new KeyStoreRegistry("Key", Name, Name) })
                {
                    // Each store is empty at first; the second SetKey replaces the first, and
                    // Delete empties the store again.
                    Assert.Null(Store.GetKey());
                    Store.SetKey("K1");
                    Store.SetKey("K2");
                    Assert.Equal("K2", Store.GetKey());
                    Store.Delete();
                    Assert.Null(Store.GetKey());
                }
                var Dummy = new KeyStoreDummy(Name);
                Dummy.SetKey("K1");
                // The dummy store never keeps a key.
                Assert.Null(Dummy.GetKey());
            }
            finally
            {
                Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Name), true);
                Registry.CurrentUser.DeleteSubKeyTree(Path.Combine("SOFTWARE", Name), false);
            }
        }

        [Fact]
        public void DateLicensingRoundTripsInvalidDatesAndRefusesBadKeys()
        {
            var Store = new KeyStoreAppData("Date.txt", T);
            var Licensing = new DateLicensing(Store, new KeyStoreAppData("Run.txt", T), "");
            // With nothing stored, neither the license date nor the run time is valid.
            Assert.False(Licensing.ValidLicenseDate || Licensing.ValidRunTime);
            foreach (var Date in new[] { DateTime.Today.AddDays(-1), DateTime.Today.AddYears(1) })
            {
                Licensing.LicenseDate = Date;
                Assert.Equal(Date, Licensing.LicenseDate);
                Assert.False(Licensing.ValidLicenseDate);
            }
            var Run = new DateTime(2030, 1, 2, 3, 4, 0);
            Licensing.RunTime = Run;
            Assert.Equal(Run, Licensing.RunTime);
            Assert.False(Licensing.ValidRunTime);
            string Key = Licensing.EncodeLicense(Run);
            // A key encoded here does not decode to the same date under the name "Bob".
            Assert.NotEqual(Run.Date, new DateLicensing(Store, "Bob").DecodeLicense(Key));
            // The bad keys are a made-up key, the real key with its dashes turned into 9, and the
            // real key with its first character changed. Choosing V when the key already begins
            // with 9 guarantees a change.
            foreach (var Bad in new[] { "ABCD-EFGH", Key.Replace("-", "9"), (Key[0] == '9' ? "V" : "9") + Key.Substring(1) })
            {
                Assert.Equal(DateTime.MinValue, Licensing.DecodeLicense(Bad));
            }
            // A run string missing its first character decodes to MinValue.
            Assert.Equal(DateTime.MinValue, Licensing.DecodeRun(Licensing.EncodeRun(Run).Substring(1)));
        }

        [Fact]
        public void DateLicenseKeysAndFilesLeaveTheKeyExpired()
        {
            var Past = new DateTime(2010, 6, 15);
            // A date key decodes correctly only under the name it was made for.
            Assert.Equal(Past, DateLicense.DecodeDateKey(DateLicense.EncodeDateKey(Past, T), T));
            Assert.NotEqual(Past, DateLicense.DecodeDateKey(DateLicense.EncodeDateKey(Past, T), "Other"));
            var Run = new DateTime(2030, 1, 2, 3, 4, 0);
            Assert.Equal(Run, DateLicense.DecodeDateTime(DateLicense.EncodeDateTime(Run, T), T));
            // With no license date written, the key counts as expired.
            Assert.True(DateLicense.IsKeyExpired(T));
            DateLicense.WriteRunDate(T);
            Assert.InRange(DateLicense.ReadRunDate(T), DateTime.Now.AddMinutes(-2), DateTime.Now);
            // Both a past date and one a year and a day ahead read back exactly and still leave
            // the key expired.
            foreach (var Date in new[] { Past, DateTime.Today.AddYears(1).AddDays(1) })
            {
                DateLicense.WriteLicenseDate(T, DateLicense.EncodeDateKey(Date, T));
                Assert.Equal(Date, DateLicense.ReadLicenseDate(T));
                Assert.True(DateLicense.IsKeyExpired(T));
            }
        }

        [Fact]
        public void DateRegistrationDialogStoresKeyOnOkOnly()
        {
            // Cancel makes the check return true and leaves the config folder empty.
            Assert.True(Drive(DateLicense.CheckDateRegistration, "ABCD-EFGH", "cmdCancel"));
            Assert.Empty(Directory.GetFileSystemEntries(_Folder));
            Assert.True(Drive(DateLicense.CheckDateRegistration, "ABCD-EFGH", "cmdOK"));
            // OK creates exactly one folder under the config folder, holding License.txt with the
            // typed key; the folder's name serves as the product name for ReadRunDate.
            string Folder = Directory.GetDirectories(_Folder).Single();
            Assert.Equal("ABCD-EFGH", File.ReadAllText(Path.Combine(Folder, "License.txt")).Trim());
            Assert.InRange(DateLicense.ReadRunDate(Path.GetFileName(Folder)), DateTime.Now.AddMinutes(-2), DateTime.Now);
            // Showing the dialog directly and pressing OK replaces the stored key.
            Drive(() => { DateLicense.ShowDateRegistrationDialog(); return true; }, "VVVV-VVVV", "cmdOK");
            Assert.Equal("VVVV-VVVV", File.ReadAllText(Path.Combine(Folder, "License.txt")).Trim());
        }

        [Fact]
        public void GenericLicenseFileKeysAreRefusedWhenWrong()
        {
            // With no license file, the key is empty and fails validation.
            Assert.Equal(string.Empty, GenericLicense.GetLicenseKey());
            Assert.False(GenericLicense.ValidateLicenseKey(T));
            Assert.Matches(KeyPattern, GenericLicense.GetProductKey(T));
            // The product ID is 32 two-digit hex bytes joined by dashes.
            Assert.Matches("^[0-9A-F]{2}(-[0-9A-F]{2}){31}$", GenericLicense.GetProductIDString(T));
            string Wrong = GenericLicense.GetLicenseKeyFromProductKey(T, B8);
            // The static helper gives the same license key as GenericLicensing over a dummy store
            // named T.
            Assert.Equal(new GenericLicensing(new KeyStoreDummy(T)).GenerateLicenseKeyFromProductKey(B8), Wrong);
            GenericLicense.SetLicenseKey(Wrong);
            Assert.Equal(Wrong, GenericLicense.GetLicenseKey());
            // The stored key reads back unchanged yet still fails validation.
            Assert.False(GenericLicense.ValidateLicenseKey(T));
        }

        // Runs Call; when the date license dialog opens, types Key into it and clicks Button.
        static bool Drive(Func<bool> Call, string Key, string Button)
        {
            bool Shown = false;
            // Application.Idle fires while the dialog's modal loop waits for input. The handler
            // finds the open frmDateLicense, fills txtKey and clicks the named button, and Shown
            // stops it from acting twice.
            EventHandler Idle = (Sender, E) =>
            {
                var Dialog = Application.OpenForms.OfType<frmDateLicense>().FirstOrDefault();
                if (Dialog == null || Shown) return;
                Shown = true;
                Dialog.Controls["txtKey"].Text = Key;
                ((Button)Dialog.Controls[Button]).PerformClick();
            };
            Application.Idle += Idle;
            bool Result = Call();
            // The handler is removed once Call returns, and the assertion below fails the test if
            // the dialog never opened.
            Application.Idle -= Idle;
            Assert.True(Shown);
            return Result;
        }
    }
}
