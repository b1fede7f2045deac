using System;
using ElveTec.Licensing;
using ElveTec.Licensing.KeyStore;

namespace ElveTec.Examples
{
    /// <summary>
    /// Prints the product key of a product on this machine and, when a license key is given, whether it is valid here.
    /// </summary>
    class Program
    {
        static void Main(string[] Args)
        {
            if (Args.Length == 0)
            {
                Console.WriteLine("Usage: LicenseKey ProductName [LicenseKey]");
                return;
            }
            var Licensing = new GenericLicensing(new KeyStoreDummy(Args[0]));
            Console.WriteLine("Product key: {0}", Licensing.GenerateProductKey());
            if (Args.Length > 1)
            {
                Console.WriteLine("License key {0} is {1}.", Args[1], Licensing.IsValid(Args[1]) ? "valid" : "not valid");
            }
        }
    }
}
