using System;
using System.Security.Cryptography;
using System.Text;

namespace ValneFen.DAL.Data
{
    //encryption of licence values (and of passwords in older databases): AES-256 with the bytes of a 32-character key, Base64 text out
    public static class AppSec
    {
        //a fixed IV, so that the same key and text always give the same cipher text (passwords stored before they were hashed are compared as cipher text in SQL)
        private static readonly byte[] FixedIV = new byte[16];

        public static string EncryptString(string key, string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), FixedIV));
            }
        }

        public static string DecryptString(string key, string cipher)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipher), FixedIV));
            }
        }

        //hash of a password, salted with the user's name, so that the same password gives each user another text (compared as text in SQL)
        public static string HashPassword(string userName, string password)
        {
            return Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes("ValneFen user " + userName.Trim().ToUpper()),
                100000, HashAlgorithmName.SHA256, 32));
        }

        //decrypts the text of a licence file into its Key:Value|Key:Value text; null when it cannot
        public static string DecryptLicenseFileString(string key, string fileText)
        {
            try
            {
                return DecryptString(key, fileText.Trim());
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
