using System;
using System.Security.Cryptography;
using System.Text;
using evritra.mivenor.service.common.webservices;

namespace evritra.mivenor.service.evrirex.vibeflash.common
{
    /// <summary>
    /// The token the phone's update app checks before it acts: the time it was made, encrypted
    /// with the app's public key from the settings file (AppConfig/SmartToolPublicKey).
    /// </summary>
    public static class RSAGenerator
    {
        /// <summary>
        /// Base64 text, safe on the adb shell's command line; empty when no key is set.
        /// </summary>
        public static string EncryptString()
        {
            string key = Configurations.GetConfig("AppConfig", "SmartToolPublicKey");
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportFromPem(key);
                byte[] token = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("yyyyMMddHHmmss"));
                return Convert.ToBase64String(rsa.Encrypt(token, RSAEncryptionPadding.Pkcs1));
            }
        }
    }
}
