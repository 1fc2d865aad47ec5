using System.Security.Cryptography;
using System.Text;

namespace Garmenix.Com.Helpers
{
    /// <summary>Encrypts passwords with the server's RSA public key (<see cref="AppSettings.PublicKey"/>), PKCS#1 v1.5 padding.</summary>
    public static class RSAProvider
    {
        /// <summary>Encrypts the sign-in password; base64 of the cipher text.</summary>
        public static string EncryptLoginPwd(string password) => Encrypt(password);

        /// <summary>Encrypts a UTF-8 text; base64 of the cipher text.</summary>
        public static string Encrypt(string plainText)
        {
            using (var rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(PublicKeyBytes(AppSettings.PublicKey), out _);
                var cipher = rsa.Encrypt(Encoding.UTF8.GetBytes(plainText ?? ""), RSAEncryptionPadding.Pkcs1);
                return Convert.ToBase64String(cipher);
            }
        }

        /// <summary>The DER bytes of a PEM public key; line breaks and spaces inside the PEM are ignored.</summary>
        private static byte[] PublicKeyBytes(string pem)
        {
            if (string.IsNullOrWhiteSpace(pem))
            {
                throw new CryptographicException("No public key is configured.");
            }
            var body = pem.Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "");
            var base64 = new StringBuilder(body.Length);
            foreach (var c in body)
            {
                if (!char.IsWhiteSpace(c))
                {
                    base64.Append(c);
                }
            }
            return Convert.FromBase64String(base64.ToString());
        }
    }
}
