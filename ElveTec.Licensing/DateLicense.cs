using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace ElveTec.Licensing
{
    [Obsolete("Use DateLicensing Instead")]
    public static class DateLicense
    {
        static char[] TimeKeyLookup = new char[] { '9', 'V', 'R', 'H', 'Y', '2', '8', 'M', 'B', 'A', '4', 'F', 'G', 'X', 'Q', 'K' };

        public static string EncodeDateKey(DateTime Date, string AssociateKey)
        {
            //Calculate number of days since Jan 1st, 2000
            TimeSpan days = Date.Date - new DateTime(2000, 1, 1);

            //Calculate the Multiplier
            SHA256 sha = new SHA256Managed();
            byte[] hash = sha.ComputeHash(System.Text.Encoding.ASCII.GetBytes(AssociateKey));
            int rawmult = ((hash[15] * hash[21]) + 17);
            //make sure mult is 1600 or less
            while (rawmult > 1600) rawmult = (rawmult * 3) / 4;

            //Multiply the days by the multiplyer
            int seed = (int)(days.TotalDays * rawmult);

            //generate an 2-byte checksum
            CRC16 crc = new CRC16();
            byte[] crcarr = crc.ComputeChecksumBytes(System.Text.Encoding.ASCII.GetBytes(seed.ToString()));

            //add the bytes to get our single byte checksum
            byte b = (byte)(crcarr[0] + crcarr[1]);

            //just for good mesure...add 127 to any checksum under 100
            if (b < 100) b += 127;

            //prepend our checksum byte to our number
            string bs = string.Format("{0}{1}", b, seed);
            UInt32 bsi = UInt32.Parse(bs);
            byte[] bsia = BitConverter.GetBytes(bsi);
            List<char> bsc = new List<char>();

            foreach (byte z in bsia)
            {
                char c1 = TimeKeyLookup[z / 16];
                char c2 = TimeKeyLookup[z % 16];

                bsc.Add(c1);
                bsc.Add(c2);
            }
            return string.Format("{0}-{1}", new string(bsc.ToArray(), 0, 4), new string(bsc.ToArray(), 4, 4));
        }

        /// <summary>
        /// Decodes the Date Key.
        /// </summary>
        /// <param name="DateKey"></param>
        /// <param name="AssociateKey"></param>
        /// <returns>DateTime if Decode Succeeded. DateTime.MinValue upon failure</returns>
        public static DateTime DecodeDateKey(string DateKey, string AssociateKey)
        {
            if (string.IsNullOrEmpty(DateKey) || string.IsNullOrEmpty(AssociateKey)) return DateTime.MinValue;
            try
            {
                if (DateKey.Length != 9) throw new ArgumentException("DateKey must have a length of 9.");
                if (!DateKey.Contains("-")) throw new ArgumentException("DateKey must contain '-'");
                DateKey = DateKey.Replace("-", string.Empty);
                if (DateKey.Length != 8) throw new ArgumentException("DateKey must contain only one '-'");
                DateKey = DateKey.ToUpper();
            //Change the string into a list of bytes
                List<char> timekey = new List<char>(TimeKeyLookup);
            char[] timekeyc = DateKey.ToCharArray();
            byte[] bh = new byte[4];

            for (int i = 0; i < 8; i += 2)
            {
                int v1 = 0;
                int v2 = 0;

                if (!timekey.Contains(timekeyc[i]) || !timekey.Contains(timekeyc[i + 1])) throw new ArgumentException("DateKey contains invalid charachters.");

                v1 = timekey.IndexOf((char)timekeyc[i]);
                v2 = timekey.IndexOf((char)timekeyc[i + 1]);

                bh[i / 2] = (byte)((v1 * 16) + v2);
            }

            //The string now should be an int
            UInt32 sum = BitConverter.ToUInt32(bh, 0);
            string str = sum.ToString();

            //the checksum is the first 3 digits
            byte checks = byte.Parse(str.Substring(0, 3));

            //the number is the remaining digits
            int seed = int.Parse(str.Substring(3));

            CRC16 crc = new CRC16();
            byte[] cs = crc.ComputeChecksumBytes(System.Text.Encoding.ASCII.GetBytes(seed.ToString()));

            //If our 2-bytes add up to less than 100...127 was added
            byte c = (byte)(cs[0] + cs[1]);
            if (c < 100) c += 127;

            if (c != checks) throw new ArgumentException("DateKey is invalid.");

            //Validated our checksum..now move on.
            SHA256 sha = new SHA256Managed();
            byte[] hash = sha.ComputeHash(System.Text.Encoding.ASCII.GetBytes(AssociateKey));
            int rawmult = ((hash[15] * hash[21]) + 17);
            //make sure mult is 1600 or less
            while (rawmult > 1600) rawmult = (rawmult * 3) / 4;

            //Get Days
            int days = seed / rawmult;

            //Add to base line
            return new DateTime(2000, 1, 1).AddDays(days);
            }
            catch { return DateTime.MinValue; }
        }

        #region Read/Write License File
        public static DateTime ReadLicenseDate(string ApplicationName)
        {
            string App_Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationName);
            string License_File = Path.Combine(App_Path, "License.txt");
            try
            {
                using (StreamReader read = File.OpenText(License_File))
                {
                    string license = read.ReadLine();
                    return DecodeDateKey(license, ApplicationName);
                }
            }
            catch { return DateTime.MaxValue; }
        }
        public static void WriteLicenseDate(string ApplicationName, string Key)
        {
            string App_Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationName);
            string License_File = Path.Combine(App_Path, "License.txt");
            if (!Directory.Exists(App_Path)) Directory.CreateDirectory(App_Path);

            using (StreamWriter write = File.CreateText(License_File))
            {
                write.WriteLine(Key);
            }
        }
        #endregion

        public static string EncodeDateTime(DateTime Date, string AssociateKey)
        {
            //Calculate number of minutes since Jan 1st, 2000
            TimeSpan minutes = Date - new DateTime(2000, 1, 1);

            //Calculate the Multiplier
            SHA256 sha = new SHA256Managed();
            byte[] hash = sha.ComputeHash(System.Text.Encoding.ASCII.GetBytes(AssociateKey));
            int rawmult = ((hash[3] * hash[19]) + 23);

            //Multiply the minutes by the multiplyer
            long seed = (long)minutes.TotalMinutes * rawmult;

            //generate an 2-byte checksum
            CRC16 crc = new CRC16();
            byte[] crcarr = crc.ComputeChecksumBytes(System.Text.Encoding.ASCII.GetBytes(seed.ToString()));

            //add the bytes to get our single byte checksum
            byte b = (byte)(crcarr[0] + crcarr[1]);

            //just for good mesure...add 127 to any checksum under 100
            if (b < 100) b += 127;

            //prepend our checksum byte to our number
            string bs = string.Format("{0}{1}", b, seed);
            UInt64 bsi = UInt64.Parse(bs);
            byte[] bsia = BitConverter.GetBytes(bsi);
            List<char> bsc = new List<char>();

            foreach (byte z in bsia)
            {
                char c1 = TimeKeyLookup[z / 16];
                char c2 = TimeKeyLookup[z % 16];

                bsc.Add(c1);
                bsc.Add(c2);
            }
            
            return string.Format("{0}-{1}-{2}-{3}",
                new string(bsc.ToArray(), 0, 4),
                new string(bsc.ToArray(), 4, 4),
                new string(bsc.ToArray(), 8, 4),
                new string(bsc.ToArray(), 12, 4)
                );
        }
        public static DateTime DecodeDateTime(string DateKey, string AssociateKey)
        {
            if (string.IsNullOrEmpty(DateKey) || string.IsNullOrEmpty(AssociateKey)) return DateTime.MinValue;
            try
            {
                DateKey = DateKey.Replace("-", string.Empty);
                if (DateKey.Length != 16) throw new ArgumentException("Invalid Format");
                DateKey = DateKey.ToUpper();
                //Change the string into a list of bytes
                List<char> timekey = new List<char>(TimeKeyLookup);
                char[] timekeyc = DateKey.ToCharArray();
                byte[] bh = new byte[8];

                for (int i = 0; i < 16; i += 2)
                {
                    int v1 = 0;
                    int v2 = 0;

                    if (!timekey.Contains(timekeyc[i]) || !timekey.Contains(timekeyc[i + 1])) throw new ArgumentException("DateKey contains invalid charachters.");

                    v1 = timekey.IndexOf((char)timekeyc[i]);
                    v2 = timekey.IndexOf((char)timekeyc[i + 1]);

                    bh[i / 2] = (byte)((v1 * 16) + v2);
                }

                //The string now should be a long
                UInt64 sum = BitConverter.ToUInt64(bh, 0);
                string str = sum.ToString();

                //the checksum is the first 3 digits
                byte checks = byte.Parse(str.Substring(0, 3));

                //the number is the remaining digits
                long seed = long.Parse(str.Substring(3));

                CRC16 crc = new CRC16();
                byte[] cs = crc.ComputeChecksumBytes(System.Text.Encoding.ASCII.GetBytes(seed.ToString()));

                //If our 2-bytes add up to less than 100...127 was added
                byte c = (byte)(cs[0] + cs[1]);
                if (c < 100) c += 127;

                if (c != checks) throw new ArgumentException("DateKey is invalid.");

                //Validated our checksum..now move on.
                SHA256 sha = new SHA256Managed();
                byte[] hash = sha.ComputeHash(System.Text.Encoding.ASCII.GetBytes(AssociateKey));
                int rawmult = ((hash[3] * hash[19]) + 23);
                //Get Minutes
                long minutes = seed / rawmult;

                //Add to base line
                return new DateTime(2000, 1, 1).AddMinutes((double)minutes);
            }
            catch { return DateTime.MinValue; }
        }

        public static DateTime ReadRunDate(string ApplicationName)
        {
            //read the most recent run date...so that the end user doesn't just change their time to extend
            //their trial length
            string App_Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationName);
            string System_File = Path.Combine(App_Path, "System.dat");
            try
            {
                using (StreamReader read = File.OpenText(System_File))
                {
                    string rd = read.ReadLine();
                    return DecodeDateTime(rd, ApplicationName);
                }
            }
            catch { return DateTime.MaxValue; }
        }

        public static void WriteRunDate(string ApplicationName)
        {
            //write the most recent run date...so that we can compare that a user hasn't changed their
            //clock to get more days of software utilization.
            string App_Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationName);
            string System_File = Path.Combine(App_Path, "System.dat");
            if (!Directory.Exists(App_Path)) Directory.CreateDirectory(App_Path);

            using (StreamWriter write = File.CreateText(System_File))
            {
                write.WriteLine(EncodeDateTime(DateTime.Now, ApplicationName));
            }
        }

        public static bool IsKeyExpired(string ApplicationName)
        {
            //read the last rundate & the license date...compare with todays date
            // return true if license is expired or invalid...false if valid
            DateTime LastRunDate = DateLicense.ReadRunDate(ApplicationName);
            DateTime LicenseDate = DateLicense.ReadLicenseDate(ApplicationName);

            if (LicenseDate > System.DateTime.Now.AddYears(1) ||
                LastRunDate > System.DateTime.Now ||
                System.DateTime.Now > LicenseDate)
            {
                //Invalid License.
                return true;
            }
            // No validation issues. License OK.
            return false;
        }

        public static bool CheckDateRegistration()
        {
            //If registration key is expired...Show the Date Licensing dialog
            if (IsKeyExpired(System.Windows.Forms.Application.ProductName)) System.Windows.Forms.Application.Run(new frmDateLicense());
            return IsKeyExpired(System.Windows.Forms.Application.ProductName);
        }

        /// <summary>
        /// Displays the Date Licensing Dialog to the End User.
        /// </summary>
        public static void ShowDateRegistrationDialog()
        {
            frmDateLicense frmReg = new frmDateLicense();
            frmReg.ShowDialog();
        }
    }

    internal class CRC16
    {
        const ushort polynomial = 0xA001;
        ushort[] table = new ushort[256];

        public CRC16()
        {
            ushort value;
            ushort temp;
            for (ushort i = 0; i < table.Length; ++i)
            {
                value = 0;
                temp = i;
                for (byte j = 0; j < 8; ++j)
                {
                    if (((value ^ temp) & 0x0001) != 0)
                    {
                        value = (ushort)((value >> 1) ^ polynomial);
                    }
                    else
                    {
                        value >>= 1;
                    }
                    temp >>= 1;
                }
                table[i] = value;
            }
        }
        public ushort ComputeChecksum(byte[] data)
        {
            ushort crc = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                byte index = (byte)(crc ^ data[i]);
                crc = (ushort)((crc >> 8) ^ table[index]);
            }
            return crc;
        }

        public byte[] ComputeChecksumBytes(byte[] data)
        {
            ushort crc = ComputeChecksum(data);
            byte[] bytes = new byte[2];
            bytes[0] = (byte)(crc >> 8);
            bytes[1] = (byte)(crc & 0x00ff);

            return bytes;
        }

    }


}
