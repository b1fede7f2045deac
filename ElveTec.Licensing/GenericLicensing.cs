/*
 * Derives machine-bound license keys and checks a stored key against them. A key store supplies
 * the product name and holds the saved key. The current scheme hashes the C drive's volume serial
 * number with the product name, takes four hash bytes as a product key, then hashes the product
 * name around that product key and takes four more bytes as the license key. The legacy scheme
 * runs the same steps but starts from a product key text decoded from the Windows registry.
 * EncodeBytes writes both keys as two groups of four characters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using ElveTec.Licensing.KeyStore;
namespace ElveTec.Licensing
{
    public sealed class GenericLicensing
    {
        /// <summary>
        /// Every key read and write goes through this store, so LicenseKey and IsValid see whatever
        /// GetKey returns at call time.
        /// </summary>
        KeyStoreBase _KeyStore;
        public string LicenseKey
        {
            get { return _KeyStore.Key; }
            set { _KeyStore.Key = value; }
        }
        public GenericLicensing(KeyStoreBase KeyStore)
        {
            _KeyStore = KeyStore;
        }

        #region New Non Backwards Compatible Licensing

        /// <summary>
        /// Recomputes the expected key for this machine and compares it ordinally with the stored
        /// one; a null stored key yields false, as does a key made on another machine or under
        /// another product name.
        /// </summary>
        public bool IsValid()
        {
            return GenerateLicenseKey().Equals(_KeyStore.Key);
        }
        public bool IsValid(string Key)
        {
            return GenerateLicenseKey().Equals(Key);
        }
        public string GenerateLicenseKey()
        {
            #region License Key Algorithm
            //--License Key Algorithm--//
            //1. Generate Product Key
            //2. Concatenate following strings: "ProductName" + "-" + "Product Key" + "-" + "ProductName"
            //3. Hash the concatenated string using the SHA256 work to get 32byte hash
            //4. Select bytes 16, 31, 5 and 24 and stuff them in a list
            //5. Base16 Encode bytes from the list and return
            #endregion
            return GenerateLicenseKeyFromProductKey(GenerateProductKey());
        }
        /// <summary>
        /// The result depends only on the given product key and the store's product name, not on
        /// this machine; for product name P and product key K the hashed text is P-K-P.
        /// </summary>
        public string GenerateLicenseKeyFromProductKey(string ProductKey)
        {
            string SourceLicenseString = string.Format("{0}-{1}-{0}", _KeyStore.ProductName, ProductKey);
            SHA256 _SHA256 = new SHA256Managed();
            byte[] Hash = _SHA256.ComputeHash(System.Text.Encoding.ASCII.GetBytes(SourceLicenseString));
            List<byte> LicenseKeyChars = new List<byte>();
            LicenseKeyChars.Add(Hash[16]);
            LicenseKeyChars.Add(Hash[31]);
            LicenseKeyChars.Add(Hash[5]);
            LicenseKeyChars.Add(Hash[24]);
            return EncodeBytes(LicenseKeyChars);
        }
        public string GenerateProductKey()
        {
            #region License Key Algorithm
            //--Product Key Algorithm--//
            //1. Generate ProductID
            //2. Stuff Bytes 7, 12, 18 and 2 of ProductID into a list
            //3. Base16 encode the list and return
            #endregion
            byte[] ProductID = GenerateProductID();
            List<byte> ProductKeyChars = new List<byte>();
            ProductKeyChars.Add(ProductID[7]);
            ProductKeyChars.Add(ProductID[12]);
            ProductKeyChars.Add(ProductID[18]);
            ProductKeyChars.Add(ProductID[2]);

            return EncodeBytes(ProductKeyChars);
        }
        byte[] GenerateProductID()
        {
            // A failed volume serial lookup returns null, which string.Format renders as empty, so
            // the hashed text is then just a dash and the product name.
            string SourceProductIDString = string.Format("{0}-{1}", GetHDDSerialNumber("C"), _KeyStore.ProductName);
            SHA256 _SHA256 = new SHA256Managed();
            return _SHA256.ComputeHash(System.Text.Encoding.ASCII.GetBytes(SourceProductIDString));
        }

        #endregion New

        #region Depreciated Licensing


        public bool IsLegacyValid()
        {
            return GenerateLegacyLicenseKey().Equals(_KeyStore.Key);
        }

        public string GenerateLegacyLicenseKey()
        {
            #region License Key Algorithm
            //--License Key Algorithm--//
            //1. Generate Product Key
            //2. Concatenate following strings: "ProductName" + "-" + "Product Key" + "-" + "ProductName"
            //3. Hash the concatenated string using the SHA256 work to get 32byte hash
            //4. Select bytes 16, 31, 5 and 24 and stuff them in a list
            //5. Base16 Encode bytes from the list and return
            #endregion
            string SourceLicenseString = string.Format("{0}-{1}-{0}", _KeyStore.ProductName, GenerateLegacyProductKey());
            SHA256 _SHA256 = new SHA256Managed();
            byte[] Hash = _SHA256.ComputeHash(System.Text.Encoding.ASCII.GetBytes(SourceLicenseString));
            List<byte> LicenseKeyChars = new List<byte>();
            LicenseKeyChars.Add(Hash[16]);
            LicenseKeyChars.Add(Hash[31]);
            LicenseKeyChars.Add(Hash[5]);
            LicenseKeyChars.Add(Hash[24]);
            return EncodeBytes(LicenseKeyChars);
        }
        string GenerateLegacyProductKey()
        {
            #region License Key Algorithm
            //--Product Key Algorithm--//
            //1. Generate ProductID
            //2. Stuff Bytes 7, 12, 18 and 2 of ProductID into a list
            //3. Base16 encode the list and return
            #endregion
            byte[] ProductID = GenerateLegacyProductID();
            List<byte> ProductKeyChars = new List<byte>();
            ProductKeyChars.Add(ProductID[7]);
            ProductKeyChars.Add(ProductID[12]);
            ProductKeyChars.Add(ProductID[18]);
            ProductKeyChars.Add(ProductID[2]);

            return EncodeBytes(ProductKeyChars);
        }
        byte[] GenerateLegacyProductID()
        {
            // WindowsKey returns null when the registry key or value cannot be read, and the
            // hashed text then reduces to a dash and the product name.
            string SourceProductIDString = string.Format("{0}-{1}", WindowsKey(), _KeyStore.ProductName);
            SHA256 _SHA256 = new SHA256Managed();
            return _SHA256.ComputeHash(System.Text.Encoding.ASCII.GetBytes(SourceProductIDString));
        }
        #endregion

        #region Static
        /// <summary>
        /// Each byte becomes two characters, high nibble first, then low nibble; byte 167 gives
        /// indexes 10 and 7. Only the first eight characters are used, so at least four bytes are
        /// needed, and every caller here passes exactly four.
        /// </summary>
        static string EncodeBytes(List<byte> Arr)
        {
            char[] Base16 = new char[] { 'B', 'C', '4', 'F', 'G', 'H', 'Q', 'K', '9', 'V', 'R', 'X', 'Y', '2', '3', 'M' };
            List<char> Key = new List<char>();

            foreach (byte num in Arr)
            {
                char c1 = Base16[num / 16];
                char c2 = Base16[num % 16];

                Key.Add(c1);
                Key.Add(c2);
            }

            return string.Format("{0}-{1}", new string(Key.ToArray(), 0, 4), new string(Key.ToArray(), 4, 4));
        }

        /// <summary>
        /// Asks WMI for the logical disk named by the letter plus a colon; any failure, such as an
        /// unknown drive, is swallowed and null is returned.
        /// </summary>
        public string GetHDDSerialNumber(string Drive)
        {
            string strSerial = null;
            try
            {
                System.Management.ManagementObject m = new System.Management.ManagementObject("win32_logicaldisk.deviceid=" + "\"" + Drive + ":\"");
                m.Get();
                strSerial = m["VolumeSerialNumber"].ToString();
                m.Dispose();
            }
            catch { }
            return strSerial;
        }

        #region Windows Key

        /// <summary>
        /// A missing registry key returns null directly; an exception while reading or decoding,
        /// including a missing value that reaches DecodeWindowsKey as null, also ends in null.
        /// </summary>
        internal static string WindowsKey()
        {
            Microsoft.Win32.RegistryKey Reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", false);

            if (Reg != null)
            {
                try
                {
                    byte[] digitalProductId = Reg.GetValue("DigitalProductId") as byte[];
                    Reg.Close();
                    return DecodeWindowsKey(digitalProductId);
                }
                catch { }
            }

            else { return null; }

            return null;
        }
        private static string DecodeWindowsKey(byte[] digitalProductId)
        {
            char[] digits = new char[]{'B', 'C', 'D', 'F', 'G', 'H', 'J', 'K', 'M', 'P', 'Q', 'R', 'T', 'V', 'W', 'X', 'Y', '2', '3', '4', '6', '7', '8', '9'};
            char[] digitalProductKey = new char[29];

            System.Collections.ArrayList DPID = new System.Collections.ArrayList();

            // These sixteen bytes form a working number that the division loop overwrites in
            // place.
            for (int i = 52; i <= 67; i++)
                DPID.Add(digitalProductId[i]);

            // Fills the 29 characters right to left; positions 5, 11, 17 and 23, where i+1 is a
            // multiple of 6, become dashes, leaving five groups of five.
            for (int i = 28; i >= 0; i--)
            {
                if ((i + 1) % 6 == 0)
                {
                    digitalProductKey[i] = '-';
                }
                else
                {
                    // Divides the number in DPID by 24, most significant byte first, carrying each
                    // remainder into the next byte and storing quotients back; the remainder after
                    // index 0 picks the character, so digits emerge least significant first.
                    int num2 = 0;
                    for (int j = 14; j >= 0; j--)
                    {
                        int num4 = (num2 << 8) | ((byte)DPID[j]);
                        DPID[j] = (byte)(num4 / 24);
                        num2 = num4 % 24;
                        digitalProductKey[i] = digits[num2];
                    }
                }
            }

            return new string(digitalProductKey);
        }
        #endregion WindowsKey
        #endregion Static
    }
}
