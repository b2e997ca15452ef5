// Stand-in for the studio's string cipher (Evmevan.Security.ISec): AES-256-CBC with an HMAC-SHA256 tag, keys derived from the pass phrase by PBKDF2, text as Base64.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Evmevan.Security
{
    public class ISec
    {
        private const int SaltSize = 16, IvSize = 16, TagSize = 32, Iterations = 10000;

        private readonly string m_passPhrase;

        public ISec(string passPhrase)
        {
            m_passPhrase = passPhrase ?? "";
        }

        // Output: Base64(salt | iv | cipher text | tag), the tag over everything before it.
        public string EncryptS(string plainText)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            byte[] encKey, macKey;
            DeriveKeys(salt, out encKey, out macKey);
            using (Aes aes = Aes.Create())
            {
                aes.Key = encKey;
                byte[] iv = RandomNumberGenerator.GetBytes(IvSize);
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText ?? ""), iv);
                byte[] body = new byte[SaltSize + IvSize + cipher.Length];
                salt.CopyTo(body, 0);
                iv.CopyTo(body, SaltSize);
                cipher.CopyTo(body, SaltSize + IvSize);
                byte[] tag = HMACSHA256.HashData(macKey, body);
                byte[] result = new byte[body.Length + TagSize];
                body.CopyTo(result, 0);
                tag.CopyTo(result, body.Length);
                return Convert.ToBase64String(result);
            }
        }

        // False for text this pass phrase did not encrypt: bad Base64, wrong length, wrong tag (another key or altered text), bad padding.
        public bool TryDecryptS(string cipherText, out string plainText)
        {
            plainText = null;
            byte[] data;
            try { data = Convert.FromBase64String(cipherText ?? ""); }
            catch (FormatException) { return false; }
            int cipherLength = data.Length - SaltSize - IvSize - TagSize;
            if (cipherLength <= 0 || cipherLength % 16 != 0) return false;

            byte[] salt = new byte[SaltSize];
            Array.Copy(data, salt, SaltSize);
            byte[] encKey, macKey;
            DeriveKeys(salt, out encKey, out macKey);
            byte[] tag = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(data, 0, data.Length - TagSize));
            if (!CryptographicOperations.FixedTimeEquals(tag, new ReadOnlySpan<byte>(data, data.Length - TagSize, TagSize))) return false;

            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = encKey;
                    byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, SaltSize + IvSize, cipherLength), new ReadOnlySpan<byte>(data, SaltSize, IvSize));
                    plainText = new UTF8Encoding(false, true).GetString(plain);
                    return true;
                }
            }
            catch (CryptographicException) { return false; }
            catch (ArgumentException) { return false; }
        }

        private void DeriveKeys(byte[] salt, out byte[] encKey, out byte[] macKey)
        {
            byte[] keys = Rfc2898DeriveBytes.Pbkdf2(m_passPhrase, salt, Iterations, HashAlgorithmName.SHA256, 64);
            encKey = new byte[32];
            macKey = new byte[32];
            Array.Copy(keys, 0, encKey, 0, 32);
            Array.Copy(keys, 32, macKey, 0, 32);
        }
    }
}
