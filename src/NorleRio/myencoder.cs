/*
 * Encrypts and decrypts strings with Rijndael, deriving the key and initialisation vector from a
 * password and salt through Rfc2898DeriveBytes. Text is handled as UTF-16, and the ciphertext
 * travels as Base64. The shorter overloads fill in the class's default password and salt. Decrypt
 * reverses an Encrypt only when both use the same password and salt.
 */
using System;
using System.Security.Cryptography;
using System.IO;

using System.Text;

namespace NorleRio
{
    public static class myEncoder
    {
        /// <summary>
        /// Defaults used by the overloads that take no password or no salt.
        /// </summary>
        private static string _password = "<password>";
        private static string _salt = "<salt>";

        public static string Encrypt (string s) {
            return Encrypt (s, _password, _salt);
        }
        public static string Encrypt(string s, string pass) {
            return Encrypt(s, pass, _salt);
        }
        public static string Encrypt (string s, string password, string salt) {
            string encrypt = null;
            try {            
                // The salt becomes UTF-16 bytes. Rfc2898DeriveBytes needs at least 8 salt bytes,
                // so a salt shorter than 4 characters throws and Encrypt returns null.
                DeriveBytes rgb = new Rfc2898DeriveBytes (password, System.Text.Encoding.Unicode.GetBytes (salt));

                SymmetricAlgorithm algorithm = new RijndaelManaged ();

                // KeySize and BlockSize are in bits, and >> 3 divides by 8. RijndaelManaged
                // defaults to a 256-bit key and a 128-bit block, so 32 key bytes and then 16 IV
                // bytes are drawn from one derivation stream. The IV therefore depends only on the
                // password and salt, and Decrypt must draw them in the same order.
                byte[] rgbKey = rgb.GetBytes (algorithm.KeySize >> 3);
                byte[] rgbIV = rgb.GetBytes (algorithm.BlockSize >> 3);

                ICryptoTransform transform = algorithm.CreateEncryptor (rgbKey, rgbIV);

                using (MemoryStream buffer = new MemoryStream ()) {
                    using (CryptoStream stream = new CryptoStream (buffer, transform, CryptoStreamMode.Write)) {
                        // Disposing the writer flushes it and closes the CryptoStream, which
                        // writes the final padded block. ToArray must run after these using blocks
                        // end, or the output would lack that block.
                        using (StreamWriter writer = new StreamWriter (stream, System.Text.Encoding.Unicode)) {
                            writer.Write (s);
                        }
                    }
                    encrypt = Convert.ToBase64String (buffer.ToArray ());
                }
            } catch {
            }
            // On any failure null comes back, never the plaintext.
            return encrypt;
        }

        public static string Decrypt(string s) {
            return Decrypt(s, _password, _salt);
        }
        public static string Decrypt(string s, string pass) {
            return Decrypt(s, pass, _salt);
        }
        public static string Decrypt(string s, string password, string salt) {
            // Starts as the input, so any failure, such as bad Base64, a wrong password or bad
            // padding, returns s unchanged rather than null.
            string decrypt = s;
            try {            
                DeriveBytes rgb = new Rfc2898DeriveBytes(password, System.Text.Encoding.Unicode.GetBytes(salt));

                SymmetricAlgorithm algorithm = new RijndaelManaged();

                byte[] rgbKey = rgb.GetBytes(algorithm.KeySize >> 3);
                byte[] rgbIV = rgb.GetBytes(algorithm.BlockSize >> 3);

                ICryptoTransform transform = algorithm.CreateDecryptor(rgbKey, rgbIV);

                using (MemoryStream buffer = new MemoryStream(Convert.FromBase64String(s))) {
                    using (CryptoStream stream = new CryptoStream(buffer, transform, CryptoStreamMode.Read)) {
                        using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.Unicode)) {
                            decrypt = reader.ReadToEnd();
                        }
                    }
                }
            } catch {
            }

            return decrypt;
        }

    }
}
