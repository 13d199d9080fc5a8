using System;
using System.Security.Cryptography;
using System.Text;

namespace de.brasavik.qualanor.aldaria.mobile.service.Helper
{
    public static class PasswordHelper
    {
        /// <summary>
        /// Hashes salt and password with SHA-256. hash1 is the Base64 text stored in
        /// User.Password; hash2 is the same hash in hexadecimal.
        /// </summary>
        public static void EncodePassword(string password, string salt, out string hash1, out string hash2)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password));
                hash1 = Convert.ToBase64String(hash);
                hash2 = BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
