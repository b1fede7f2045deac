/*
 * A key store that keeps nothing: GetKey returns null, and SetKey and Delete do nothing. Callers
 * such as DateLicensing can still read the product name.
 */
namespace ElveTec.Licensing.KeyStore
{
    public sealed class KeyStoreDummy : KeyStoreBase
    {
        public KeyStoreDummy()
        {
            _ProductName = string.Empty;
        }
        public KeyStoreDummy(string ProductName)
        {
            _ProductName = ProductName;
        }
        public override string GetKey()
        {
            return null;
        }

        public override void SetKey(string Key)
        {
        }

        public override void Delete()
        {
        }
    }
}
