/*
 * Checks a file's signing certificate by loading it with X509Certificate2 and comparing its serial
 * number with a stored one. Any failure to load the certificate is logged and yields false.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Alsaren.Infrastructure;

namespace UtilityService
{
    public class DigitalSignatureChecker
    {
        private static byte[] AlsarenSignatureSerialNumber = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
            , 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        public static bool VerifySignature(string assembly)
        {
            StringBuilder sbSerialNumber = new StringBuilder();
            // Each byte becomes two uppercase hex digits, the same form
            // X509Certificate2.SerialNumber uses; the comparison ignores case anyway.
            foreach (byte b in AlsarenSignatureSerialNumber)
            {
                sbSerialNumber.AppendFormat("{0:X2}", b);
            }
            try
            {
                X509Certificate2 certificate = new X509Certificate2(assembly);
                return string.Equals(sbSerialNumber.ToString(), certificate.SerialNumber, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception ex)
            {
                Logger.ForceWriteLine("VerifySignature fail. ex:{0}", ex.Message);
                return false;
            }
        }
    }
}
