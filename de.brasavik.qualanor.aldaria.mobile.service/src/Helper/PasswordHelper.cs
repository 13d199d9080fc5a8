using System;
using System.Security.Cryptography;
using System.Text;

namespace de.brasavik.qualanor.aldaria.mobile.service.Helper
{
    public static class PasswordHelper
    {
        /// <summary>
        /// Hashes salt and password with SHA-256. base64Hash is the Base64 text stored in
        /// User.Password; hexHash is the same hash in hexadecimal.
        /// </summary>
        public static void EncodePassword(string password, string salt, out string base64Hash, out string hexHash)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password));
                base64Hash = Convert.ToBase64String(hash);
                hexHash = BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
