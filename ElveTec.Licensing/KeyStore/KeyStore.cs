/*
 * Keeps a license key as the first line of a text file in a per-product folder. The abstract base
 * exposes a Key property that forwards to GetKey and SetKey, so each read goes back to the file.
 * The two sealed stores differ only in whether that folder sits under the user's application data
 * folder or the Personal folder. Constructors without a product name take the running Windows
 * Forms application's product name.
 */
namespace ElveTec.Licensing.KeyStore
{

    #region Base Class

    public abstract class KeyStoreBase
    {
        /// <summary>
        /// Assigned by each derived constructor and exposed read-only.
        /// </summary>
        protected string _ProductName;
        public string ProductName
        {
            get { return _ProductName; }
        }
        public string Key
        {
            get { return GetKey(); }
            set { SetKey(value); }
        }

        public abstract string GetKey();
        public abstract void SetKey(string Key);
        public abstract void Delete();
    }
    #endregion

    public sealed class KeyStoreAppData : KeyStoreBase
    {
        private string _FileName;
        public const string DefaultFileName = "License.txt";

        /// <summary>
        /// The shorter constructors chain to the full one, filling in the default file name and the
        /// application's product name.
        /// </summary>
        public KeyStoreAppData() : this(DefaultFileName, System.Windows.Forms.Application.ProductName) { }

        public KeyStoreAppData(string FileName) : this(FileName, System.Windows.Forms.Application.ProductName) { }

        public KeyStoreAppData(string FileName, string ProductName)
        {
            // Path is application data folder, then product name folder, then file name; the
            // folder may not exist yet, which SetKey handles.
            this._FileName = System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), ProductName), FileName);
            this._ProductName = ProductName;
        }

        /// <summary>
        /// Returns null when the file is missing, and also when it is empty, since ReadLine gives
        /// null at end of stream; only the first line is read.
        /// </summary>
        public override string GetKey()
        {
            string key = null;
            if (System.IO.File.Exists(_FileName))
            {
                using (System.IO.StreamReader read = System.IO.File.OpenText(_FileName))
                {
                    key = read.ReadLine();
                }
            }
            return key;
        }
        public override void SetKey(string Key)
        {
            // Creates the product folder on first save; CreateText then replaces any existing
            // file, so a store holds one key at a time.
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(_FileName))) System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_FileName));
            using (System.IO.StreamWriter write = System.IO.File.CreateText(_FileName))
            {
                write.WriteLine(Key);
            }
        }
        public override void Delete()
        {
            // Deleting when no file exists does nothing.
            if (System.IO.File.Exists(_FileName)) System.IO.File.Delete(_FileName);
        }
    }

    public sealed class KeyStoreMyDocs : KeyStoreBase
    {
        private string _FileName;
        public const string DefaultFileName = "License.txt";

        public KeyStoreMyDocs() : this(DefaultFileName, System.Windows.Forms.Application.ProductName) { }

        public KeyStoreMyDocs(string FileName) : this(FileName, System.Windows.Forms.Application.ProductName) { }

        public KeyStoreMyDocs(string FileName, string ProductName)
        {
            _ProductName = ProductName;
            _FileName = System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), ProductName), FileName);
        }
        public override string GetKey()
        {
            string key = null;
            if (System.IO.File.Exists(_FileName))
            {
                using (System.IO.StreamReader read = System.IO.File.OpenText(_FileName))
                {
                    key = read.ReadLine();
                }
            }
            return key;
        }
        public override void SetKey(string Key)
        {
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(_FileName))) System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_FileName));
            using (System.IO.StreamWriter write = System.IO.File.CreateText(_FileName))
            {
                write.WriteLine(Key);
            }
        }

        public override void Delete()
        {
            if (System.IO.File.Exists(_FileName)) System.IO.File.Delete(_FileName);
        }
    }
}
