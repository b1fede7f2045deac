/*
 * Turns dates into short text keys and back, and stores them in two KeyStoreBase objects. One
 * store holds a license date as an 8-character key; the other holds a run timestamp as a
 * 16-character key. To encode, each codec takes a count of days or UTC minutes since a fixed
 * epoch, multiplies it by a coefficient taken from a SHA-256 hash of the store's product name plus
 * the licensee, and puts a three-digit CRC16 check value in front. The resulting integer's bytes
 * are then written as characters from KeyLookup. Decoding reverses these steps, checks the check
 * value, and returns DateTime.MinValue on any failure, so encoder and decoder need the same
 * product name and licensee.
 */
using ElveTec.Licensing.KeyStore;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace ElveTec.Licensing
{
    public sealed class DateLicensing
    {
        /// <summary>
        /// Store for the license key; its ProductName is also hashed to form the license
        /// coefficient.
        /// </summary>
        private KeyStoreBase _License;
        /// <summary>
        /// Store for the run key; its ProductName is hashed to form the run coefficient.
        /// </summary>
        private KeyStoreBase _RunTime;
        /// <summary>
        /// Appended to the store's product name before hashing, so a key decodes to the intended
        /// date only for the same licensee.
        /// </summary>
        private string _LicensedTo;

        /// <summary>
        /// Each read decodes the stored key again; a missing or malformed key reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime LicenseDate
        {
            get { return DecodeLicense(_License.Key); }
            set { _License.Key = EncodeLicense(value); }
        }

        public DateTime RunTime
        {
            get { return DecodeRun(_RunTime.Key); }
            set { _RunTime.Key = EncodeRun(value); }
        }

        public bool ValidRunTime
        {
            get
            {
                // Fails for a missing or bad key (MinValue) and for a run time later than now.
                return ((RunTime != DateTime.MinValue) && (RunTime <= DateTime.Now));
            }
        }

        public bool ValidLicenseDate
        {
            get
            {
                // Accepts dates from today up to, but not including, the same day one year ahead;
                // for example, on day D both D and D plus 364 days pass, but D plus one year
                // fails.
                if (LicenseDate != DateTime.MinValue)
                {
                    if (LicenseDate.Date >= DateTime.Now.Date)
                    {
                        return LicenseDate.Date < DateTime.Now.AddYears(1).Date;
                    }
                }
                return false;
            }
        }

        public DateLicensing(KeyStoreBase License, string LicensedTo)
        {
            _License = License;
            // A KeyStoreDummy returns null from GetKey and ignores writes, so with this
            // constructor RunTime reads MinValue and ValidRunTime is false.
            _RunTime = new KeyStoreDummy(_License.ProductName);
            _LicensedTo = LicensedTo;
        }
        public DateLicensing(KeyStoreBase License, KeyStoreBase RunTime, string LicensedTo)
        {
            _License = License;
            _RunTime = RunTime;
            _LicensedTo = LicensedTo;
        }

        #region "DateLicense"
        public string EncodeLicense(DateTime Date)
        {
            // Only whole days count, because .Date drops the time of day.
            var DaysSinceEpoch = Date.Date - new DateTime(2000, 1, 1);

            var Provider = new SHA256Managed();
            byte[] Data = Encoding.ASCII.GetBytes(_License.ProductName + _LicensedTo);
            byte[] Hash = Provider.ComputeHash(Data);
            // The product is 17 to 65042 and is cut by 3/4 (integer division) until it is at most
            // 1600; for example, 200*100+17=20017 becomes 15012, 11259, 8444, 6333, 4749, 3561,
            // 2670, 2002 and then 1501.
            int Coef = (Hash[15] * Hash[21]) + 17;
            while (Coef > 1600)
            {
                Coef = Coef * 3 / 4;
            }
            var IntheHand = (int)(DaysSinceEpoch.TotalDays * Coef);
            var CheckSum = new CRC16();
            byte[] CheckSumBytes = CheckSum.ComputeChecksumBytes(Encoding.ASCII.GetBytes(IntheHand.ToString()));
            // The two CRC bytes are added with byte wraparound; values below 100 are raised by
            // 127, giving a range of 100 to 255, so the check value always has exactly three
            // digits and the decoder can split them off.
            byte CSBytes = (byte)(CheckSumBytes[0] + CheckSumBytes[1]);
            if (CSBytes < 100)
            {
                CSBytes += (byte)127;
            }
            // Example: check value 150 and 5000 days * 1501 = 7505000 give "1507505000", which is
            // parsed as a uint.
            string Key = string.Format("{0}{1}", CSBytes, IntheHand);
            var Nootch = uint.Parse(Key);
            // Each of the 4 bytes becomes two KeyLookup characters, high nibble first, giving 8
            // characters split into two groups of 4.
            byte[] KeyBytes = BitConverter.GetBytes(Nootch);
            var OutKeyList = new List<char>();
            foreach (byte Item in KeyBytes)
            {
                char ByteA = KeyLookup[(int)(Item / 16)];
                char ByteB = KeyLookup[(int)(Item % 16)];
                OutKeyList.Add(ByteA);
                OutKeyList.Add(ByteB);
            }
            return string.Format("{0}-{1}", new string(OutKeyList.ToArray(), 0, 4), new string(OutKeyList.ToArray(), 4, 4));
        }
        public DateTime DecodeLicense(string DateKey)
        {
            if (string.IsNullOrEmpty(DateKey)) return DateTime.MinValue;
            try
            {
                // The key must be 9 characters with exactly one dash; the dash's position is not
                // checked.
                if (DateKey.Length != 9) throw new System.ArgumentException("DateKey must have a length of 9.");
                if (!DateKey.Contains("-")) throw new System.ArgumentException("DateKey must contain '-'");
                DateKey = DateKey.Replace("-", string.Empty);
                if (DateKey.Length != 8) throw new System.ArgumentException("DateKey must contain only one '-'");
                // Upper-casing lets lower-case input match the table.
                DateKey = DateKey.ToUpper();

                var LookupList = new List<char>(KeyLookup);
                char[] DKArr = DateKey.ToCharArray();
                byte[] DKBytes = new byte[4];
                for (int i = 0; i < 8; i += 2)
                {
                    var tmp1 = 0;
                    var tmp2 = 0;
                    if (!LookupList.Contains(DKArr[i]) || !LookupList.Contains(DKArr[i + 1]))
                    {
                        throw new System.ArgumentException("DateKey contains invalid charachters.");
                    }
                    tmp1 = LookupList.IndexOf(DKArr[i]);
                    tmp2 = LookupList.IndexOf(DKArr[i + 1]);
                    // Reverses the encoding: the first character's table index times 16, plus the
                    // second character's index.
                    DKBytes[i / 2] = (byte)((tmp1 * 16) + (tmp2));
                }

                uint Nootch = BitConverter.ToUInt32(DKBytes, 0);
                string Key = Nootch.ToString();

                // The first three digits are the check value and the rest is the scaled day count;
                // a string that is too short or not numeric throws here and falls into the catch.
                byte KBytes = byte.Parse(Key.Substring(0, 3));
                int Nibble = int.Parse(Key.Substring(3));
                var CheckSum = new CRC16();
                byte[] CheckSumBytes = CheckSum.ComputeChecksumBytes(Encoding.ASCII.GetBytes(Nibble.ToString()));
                byte CSBytes = (byte)(CheckSumBytes[0] + CheckSumBytes[1]);
                if (CSBytes < 100)
                {
                    CSBytes += (byte)127;
                }
                if (CSBytes != KBytes) throw new System.ArgumentException("DateKey is invalid.");

                var Provider = new SHA256Managed();
                byte[] Data = Encoding.ASCII.GetBytes(this._License.ProductName + this._LicensedTo);
                byte[] Hash = Provider.ComputeHash(Data);
                int Coef = (Hash[15] * Hash[21]) + 17;
                while (Coef > 1600)
                {
                    Coef = Coef * 3 / 4;
                }
                // Integer division recovers the day count; for example, 7505000 / 1501 = 5000.
                var IntheHand = Nibble / Coef;

                return new DateTime(2000, 1, 1).AddDays((double)IntheHand);
            }
            catch
            {
                // Every failure, including a check-value mismatch, becomes MinValue, which both
                // Valid properties reject.
                return DateTime.MinValue;
            }
        }
        #endregion

        #region "RunTime"
        public string EncodeRun(DateTime Date)
        {
            // Converting to UTC lets a key decode to the same instant in another time zone;
            // DecodeRun converts back to local time.
            var GMT = TimeZone.CurrentTimeZone.ToUniversalTime(Date);
            var MinsSinceEpoch = GMT - new DateTime(2000, 1, 1);

            var Provider = new SHA256Managed();
            byte[] Data = Encoding.ASCII.GetBytes(_RunTime.ProductName + _LicensedTo);
            byte[] Hash = Provider.ComputeHash(Data);
            // Unlike the license coefficient, this one is not reduced, so it ranges from 23 to
            // 65048.
            int Coef = (Hash[3] * Hash[19]) + 23;
            // The minute count is truncated before scaling, so seconds are lost.
            var IntheHand = (long)MinsSinceEpoch.TotalMinutes * Coef;
            var CheckSum = new CRC16();
            byte[] CheckSumBytes = CheckSum.ComputeChecksumBytes(Encoding.ASCII.GetBytes(IntheHand.ToString()));
            byte CSBytes = (byte)(CheckSumBytes[0] + CheckSumBytes[1]);
            if (CSBytes < 100)
            {
                CSBytes += (byte)127;
            }
            string Key = string.Format("{0}{1}", CSBytes, IntheHand);
            // 8 bytes give 16 characters, shown as four groups of 4.
            var Nootch = ulong.Parse(Key);
            byte[] KeyBytes = BitConverter.GetBytes(Nootch);
            var OutKeyList = new List<char>();
            foreach (byte Item in KeyBytes)
            {
                char ByteA = KeyLookup[(int)(Item / 16)];
                char ByteB = KeyLookup[(int)(Item % 16)];
                OutKeyList.Add(ByteA);
                OutKeyList.Add(ByteB);
            }
            return string.Format("{0}-{1}-{2}-{3}", new string(OutKeyList.ToArray(), 0, 4), new string(OutKeyList.ToArray(), 4, 4), new string(OutKeyList.ToArray(), 8, 4), new string(OutKeyList.ToArray(), 12, 4));
        }
        public DateTime DecodeRun(string DateKey)
        {
            if (string.IsNullOrEmpty(DateKey)) return DateTime.MinValue;
            try
            {
                // All dashes are removed and the grouping is not checked, so any dash layout that
                // leaves 16 characters is accepted.
                DateKey = DateKey.Replace("-", string.Empty);
                if (DateKey.Length != 16) throw new System.ArgumentException("Invalid Format");
                DateKey = DateKey.ToUpper();

                var LookupList = new List<char>(KeyLookup);
                char[] DKArr = DateKey.ToCharArray();
                byte[] DKBytes = new byte[8];
                for (int i = 0; i < 16; i += 2)
                {
                    var tmp1 = 0;
                    var tmp2 = 0;
                    if (!LookupList.Contains(DKArr[i]) || !LookupList.Contains(DKArr[i + 1]))
                    {
                        throw new System.ArgumentException("DateKey contains invalid charachters.");
                    }
                    tmp1 = LookupList.IndexOf(DKArr[i]);
                    tmp2 = LookupList.IndexOf(DKArr[i + 1]);
                    DKBytes[i / 2] = (byte)((tmp1 * 16) + (tmp2));
                }

                ulong Nootch = BitConverter.ToUInt64(DKBytes, 0);
                string Key = Nootch.ToString();

                byte KBytes = byte.Parse(Key.Substring(0, 3));
                long Nibble = long.Parse(Key.Substring(3));
                var CheckSum = new CRC16();
                byte[] CheckSumBytes = CheckSum.ComputeChecksumBytes(Encoding.ASCII.GetBytes(Nibble.ToString()));
                byte CSBytes = (byte)(CheckSumBytes[0] + CheckSumBytes[1]);
                if (CSBytes < 100)
                {
                    CSBytes += (byte)127;
                }
                if (CSBytes != KBytes) throw new System.ArgumentException("DateKey is invalid.");

                var Provider = new SHA256Managed();
                byte[] Data = Encoding.ASCII.GetBytes(this._RunTime.ProductName + this._LicensedTo);
                byte[] Hash = Provider.ComputeHash(Data);
                int Coef = (Hash[3] * Hash[19]) + 23;
                // Divides by the same coefficient to get back whole minutes since the epoch.
                var IntheHand = (long)(Nibble / Coef);

                var tDate = new DateTime(2000, 1, 1).AddMinutes(IntheHand);
                return TimeZone.CurrentTimeZone.ToLocalTime(tDate);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        #endregion

        /// <summary>
        /// A character's position is the nibble value it encodes; both codecs use this table in
        /// both directions.
        /// </summary>
        private static char[] KeyLookup = { '9', 'V', 'R', 'H', 'Y', '2', '8', 'M', 'B', 'A', '4', 'F', 'G', 'X', 'Q', 'K' };
    }
}
