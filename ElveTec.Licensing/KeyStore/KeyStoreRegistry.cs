/*
 * Keeps one string value in the current user's registry under SOFTWARE, then the company, then the
 * product, with the value named KeyName. Constructors fill in missing names from the running
 * application's ProductName and CompanyName. GetKey returns null when the subkey is missing,
 * SetKey creates the subkey when needed, and Delete removes only the value and leaves the subkey
 * in place.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace ElveTec.Licensing.KeyStore
{
    public sealed class KeyStoreRegistry : KeyStoreBase
    {
        public const string DefaultKeyName = "License";
        private string _KeyPath;
        private string _KeyName;
        public KeyStoreRegistry()
            : this(DefaultKeyName, Application.ProductName, Application.CompanyName)
        {
        }
        public KeyStoreRegistry(string KeyName)
            : this(KeyName, Application.ProductName, Application.CompanyName)
        {
        }
        public KeyStoreRegistry(string KeyName, string ProductName)
            : this(KeyName, ProductName, Application.CompanyName)
        {
        }
        public KeyStoreRegistry(string KeyName, string ProductName, string CompanyName)
        {
            _KeyName = KeyName;
            _ProductName = ProductName;
            _KeyPath = GetSubKeyPath(ProductName, CompanyName);
        }

        public static string GetSubKeyPath(string ProductName, string CompanyName)
        {
            // Path.Combine joins with a backslash on Windows, which matches the registry's
            // separator.
            return System.IO.Path.Combine(System.IO.Path.Combine("SOFTWARE", CompanyName), ProductName);
        }

        public override string GetKey()
        {
            string key = null;
            var skey = Registry.CurrentUser.OpenSubKey(_KeyPath, false);
            if (skey != null)
            {
                object tmp = skey.GetValue(_KeyName);
                skey.Close();
                // A missing value stays null; a value that is not a string makes this cast throw.
                key = (string)tmp;
            }
            return key;
        }

        public override void SetKey(string Key)
        {
            // Opened writable, because SetValue needs write access.
            var skey = Registry.CurrentUser.OpenSubKey(_KeyPath, true);
            if (skey == null)
            {
                skey = Registry.CurrentUser.CreateSubKey(_KeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            skey.SetValue(_KeyName, Key, RegistryValueKind.String);
            skey.Close();
        }

        public override void Delete()
        {
            var skey = Registry.CurrentUser.OpenSubKey(_KeyPath, true);
            if (skey != null)
            {
                // Passing false means a value that is already missing does not throw.
                skey.DeleteValue(_KeyName, false);
                skey.Close();
            }
        }
    }
}
