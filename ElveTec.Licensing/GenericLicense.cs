/*
 * A static license scheme tied to one machine. A product ID is the SHA-256 hash of the Windows
 * product key read from the registry, joined with the product name. Four chosen bytes of that ID
 * form the product key. Hashing the product name around the product key picks four more bytes,
 * which form the expected license key. Validation compares that expected key with the first line
 * of the file at LicenseFile. The _REG variants also mix registry-held random numbers into the ID.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;

namespace ElveTec.Licensing
{
    [Obsolete("Use GenericLicensing Instead")]
    public static class GenericLicense
    {
        /// <summary>
        /// Defaults to a relative file name, which File.Exists and File.CreateText resolve against
        /// the current directory unless a full path is set.
        /// </summary>
        private static string _LicenseFile = LicenseFileName;
        public static string LicenseFile
        {
            get { return _LicenseFile; }
            set { _LicenseFile = value; }
        }
        private const string REG_ProductID = "ProductID";
        private const string REG_LicenseKey = "LicenseKey";
        private const string REG_SubKey = "SOFTWARE\\PridaVan";

        public const string LicenseFileName = "License.txt";

        /// <summary>
        /// A missing license file yields an empty string, which never equals a generated key, so
        /// validation fails.
        /// </summary>
        public static bool ValidateLicenseKey(string ProductName)
        {
            return ValidateLicenseKey(ProductName, GetLicenseKey());
        }

        public static bool ValidateLicenseKey(string ProductName, string LicenseKey)
        {
            // The expected key is recomputed on every call from the current machine; a null
            // LicenseKey gives false.
            return GetLicenseKeyFromProductKey(ProductName, GetProductKey(ProductName)).Equals(LicenseKey);
        }

        public static string GetLicenseKey()
        {
            string DecodedKey = string.Empty;
            if (File.Exists(LicenseFile))
            {
                // Only the first line is read; an empty file gives null.
                var Str = File.OpenText(LicenseFile);
                DecodedKey = Str.ReadLine();
                Str.Close();
            }

            return DecodedKey;
        }

        public static void SetLicenseKey(string LicenseKey)
        {
            // Creates or overwrites the file.
            var TW = File.CreateText(LicenseFile);
            TW.WriteLine(LicenseKey);
            TW.Close();
        }

        public static string GetLicenseKeyFromProductKey(string ProductName, string ProductKey)
        {
            // For example, product "App" with product key "BC4F-GHQK" hashes the string
            // "App-BC4F-GHQK-App".
            var FullKey = string.Format("{0}-{1}-{0}", ProductName, ProductKey);
            var Provider = new System.Security.Cryptography.SHA256Managed();
            byte[] Data = System.Text.Encoding.ASCII.GetBytes(FullKey);
            byte[] Hash = Provider.ComputeHash(Data);
            var Arr = new List<byte>();
            Arr.Add(Hash[16]);
            Arr.Add(Hash[31]);
            Arr.Add(Hash[5]);
            Arr.Add(Hash[24]);
            return EncodeBytes(Arr);
        }
        public static string GetProductKey(string ProductName)
        {
            // Takes bytes 7, 12, 18 and 2 of the 32-byte hash, in that order.
            var ProductID = GetProductID(ProductName);
            var Arr = new List<byte>();
            Arr.Add(ProductID[7]);
            Arr.Add(ProductID[12]);
            Arr.Add(ProductID[18]);
            Arr.Add(ProductID[2]);
            return EncodeBytes(Arr);
        }

        public static string GetProductIDString(string ProductName)
        {
            var ProductID = GetProductID(ProductName);
            var PIDList = new List<string>();
            foreach (byte Item in ProductID)
            {
                PIDList.Add(Item.ToString("X2"));
            }
            return string.Join("-", PIDList.ToArray());
        }
        private static byte[] GetProductID(string ProductName)
        {
            // If WindowsKey returns null, string.Format writes an empty string, so the ID then
            // depends only on the product name.
            var FullKey = string.Format("{0}-{1}", WindowsKey(), ProductName);
            var Provider = new System.Security.Cryptography.SHA256Managed();
            byte[] Data = System.Text.Encoding.ASCII.GetBytes(FullKey);
            return Provider.ComputeHash(Data);
        }
        private static string EncodeBytes(List<byte> Arr)
        {
            char[] ValidChars = new[] { 'B', 'C', '4', 'F', 'G', 'H', 'Q', 'K', '9', 'V', 'R', 'X', 'Y', '2', '3', 'M' };
            var CharList = new List<char>();
            foreach (byte Item in Arr)
            {
                // The high nibble comes first; for example, byte 0x3A (58) uses indices 3 and 10.
                char ByteA = ValidChars[(int)(Item / 16)];
                char ByteB = ValidChars[(int)(Item % 16)];
                CharList.Add(ByteA);
                CharList.Add(ByteB);
            }

            // Works only for exactly 4 bytes: it splits the 8 characters into two groups of 4.
            return string.Format("{0}-{1}", new string(CharList.ToArray(), 0, 4), new string(CharList.ToArray(), 4, 4));
        }

        [Obsolete("Use GetProductIDString instead.")]
        public static string GetProductIDString_REG(string ProductName)
        {
            var ProductID = GetProductID_REG(ProductName);
            var PIDList = new List<string>();
            foreach (byte Item in ProductID)
            {
                PIDList.Add(Item.ToString("X2"));
            }
            return string.Join("-", PIDList.ToArray());
        }
        [Obsolete("Use GetProductID instead.")]
        private static byte[] GetProductID_REG(string ProductName)
        {
            // Changes to either registry number change the ID and so invalidate existing license
            // keys.
            var FullKey = string.Format("{0}-{1}-{2}", WindowsKey(), LORVODORKey(), LORVODORProductKey(ProductName));
            var Provider = new System.Security.Cryptography.SHA256Managed();
            byte[] Data = System.Text.Encoding.ASCII.GetBytes(FullKey);
            return Provider.ComputeHash(Data);
        }
        [Obsolete("Obsoleted due to Registry removal.")]
        private static int LORVODORProductKey(string ProductName)
        {

            string SubKey = string.Format("{0}{1}{2}", GenericLicense.REG_SubKey, Path.DirectorySeparatorChar, ProductName);
            // Opens the product's subkey under HKEY_LOCAL_MACHINE; the first call creates it and
            // stores a random DWORD, and later calls return that stored value.
            RegistryKey LMKey = Registry.LocalMachine.OpenSubKey(SubKey, false);
            if (LMKey == null)
            {
                LMKey = Registry.LocalMachine.CreateSubKey(SubKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
                LMKey.SetValue(GenericLicense.REG_ProductID, (new Random()).Next(), RegistryValueKind.DWord);
            }
            object LMValue = LMKey.GetValue(GenericLicense.REG_ProductID);
            LMKey.Close();
            if (LMValue != null)
            {
                // The value is written as a DWORD, which the registry returns as an int; a missing
                // value gives 0.
                return (int)LMValue;
            }
            return 0;
        }
        [Obsolete("Obsoleted due to Registry removal.")]
        private static int LORVODORKey()
        {
            // Same pattern as LORVODORProductKey, but on the shared base subkey, so all products
            // share one number.
            RegistryKey LMKey = Registry.LocalMachine.OpenSubKey(GenericLicense.REG_SubKey, false);
            if (LMKey == null)
            {
                LMKey = Registry.LocalMachine.CreateSubKey(GenericLicense.REG_SubKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
                LMKey.SetValue(GenericLicense.REG_ProductID, (new Random()).Next(), RegistryValueKind.DWord);
            }
            object LMValue = LMKey.GetValue(GenericLicense.REG_ProductID);
            LMKey.Close();
            if (LMValue != null)
            {
                return (int)LMValue;
            }
            return 0;
        }
        private static string WindowsKey()
        {
            string PathName = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            RegistryKey RegKey = Registry.LocalMachine.OpenSubKey(PathName, false);

            string ProductKey;

            // Returns null when the key cannot be opened or when reading or decoding throws.
            if (RegKey != null)
            {
                try
                {
                    byte[] digitalProductId = RegKey.GetValue("DigitalProductId") as byte[];
                    RegKey.Close();
                    ProductKey = DecodeWindowsKey(digitalProductId);
                }
                catch
                {
                    ProductKey = null;
                }
            }
            else
                return null;

            return ProductKey;
        }

        private static string DecodeWindowsKey(byte[] digitalProductId)
        {
            char[] digits = new char[] { 'B', 'C', 'D', 'F', 'G', 'H', 'J', 'K', 'M', 'P', 'Q', 'R', 'T', 'V', 'W', 'X', 'Y', '2', '3', '4', '6', '7', '8', '9' };
            char[] productKeyChars = new char[29];
            System.Collections.ArrayList ProductKeyBytes = new System.Collections.ArrayList();

            // The value's bytes 52 to 67 are copied, but only bytes 0 to 14 of that copy are used
            // below.
            for (int i = 52; i <= 67; i++)
            {
                ProductKeyBytes.Add(digitalProductId[i]);
            }

            // Builds 29 characters from right to left; positions 5, 11, 17 and 23 get dashes,
            // giving five groups of 5.
            for (int idx = 28; idx >= 0; idx--)
            {
                if ((idx + 1) % 6 == 0)
                {
                    productKeyChars[idx] = '-';
                }
                else
                {
                    int current = 0;
                    // Divides the 15-byte number by 24, starting with the most significant byte;
                    // the final remainder selects the character, and the quotients stay in place
                    // for the next position.
                    for (int x = 14; x >= 0; x--)
                    {
                        int val = (current << 8) | (byte)ProductKeyBytes[x];
                        ProductKeyBytes[x] = (byte)(val / 24);
                        current = val % 24;
                        productKeyChars[idx] = digits[current];
                    }
                }
            }
            return new string(productKeyChars);
        }
    }
}
