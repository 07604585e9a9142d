/*
 * Pins down the password hashing, RSA signing and encrypting-stream helpers by their observable
 * results. It checks hash length and repeatability, which inputs are refused and with which
 * exception, and that a signature verifies only the exact text it was made from. It also checks
 * that data written through the encrypting stream reads back unchanged through the decrypting one.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Peltara.Framework.Cryptography;
using Peltara.Framework.Enums;
using Xunit;

namespace Peltara.Framework.Tests
{
    public class CryptographyTests
    {
        [Fact]
        public void PasswordHelper_HashesBySha1AndPbkdf2()
        {
            var sha1 = PasswordHelper.HashPassword(PasswordType.Sha1WithoutSalt, "abc");
            // The hash is compared as lowercase hex, two digits per byte.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", string.Concat(sha1.Select(b => b.ToString("x2"))));

            var salt = PasswordHelper.CreateSalt();
            var hash = PasswordHelper.HashPassword(PasswordType.Pbkdf2, "secret", salt);
            // PBKDF2 yields 32 bytes. The same password and salt must give the same bytes, and a
            // fresh salt must give different ones.
            Assert.Equal(32, hash.Length);
            Assert.Equal(hash, PasswordHelper.HashPassword(PasswordType.Pbkdf2, "secret", salt));
            Assert.NotEqual(hash, PasswordHelper.HashPassword(PasswordType.Pbkdf2, "secret", PasswordHelper.CreateSalt()));
        }

        [Fact]
        public void PasswordHelper_RefusesUnsupportedTypesAndMissingSalt()
        {
            // External is refused as unsupported, PBKDF2 without a salt as a missing argument, and
            // Undefined as out of range.
            Assert.Throws<NotSupportedException>(() => PasswordHelper.HashPassword(PasswordType.External, "secret"));
            Assert.Throws<ArgumentNullException>(() => PasswordHelper.HashPassword(PasswordType.Pbkdf2, "secret"));
            Assert.Throws<ArgumentOutOfRangeException>(() => PasswordHelper.HashPassword(PasswordType.Undefined, "secret"));
        }

        [Fact]
        public void PasswordHelper_CreateSalt_UsesAskedLengthOrDefault()
        {
            Assert.Equal(16, PasswordHelper.CreateSalt(16).Length);
            // A length of 0 falls back to the default of 32 bytes.
            Assert.Equal(32, PasswordHelper.CreateSalt(0).Length);
        }

        [Fact]
        public void RsaSignature_SignsAndVerifies()
        {
            string privateKey, publicKey;
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                privateKey = rsa.ToXmlString(true);
                publicKey = rsa.ToXmlString(false);
            }

            var signature = RsaSignature.Sign("{\"id\":1}", RsaSignature.GetPrivateKey(privateKey));
            var verifier = RsaSignature.GetPublicKey(publicKey);

            Assert.True(RsaSignature.Verify("{\"id\":1}", signature, verifier));
            Assert.False(RsaSignature.Verify("{\"id\":2}", signature, verifier));
            // A changed text only makes Verify return false, but a signature that isn't Base64
            // throws, with the FormatException kept as the inner exception.
            var exception = Assert.Throws<VerificationFailedException>(() => RsaSignature.Verify("{\"id\":1}", "not base64!", verifier));
            Assert.IsType<FormatException>(exception.InnerException);
        }

        [Fact]
        public void GfCryptoStream_EncryptsAndDecryptsWithUsingBlocks()
        {
            var data = Encoding.UTF8.GetBytes("The quick brown fox jumps over the lazy dog");
            byte[] key, iv;
            var encrypted = new MemoryStream();
            using (var aes = Aes.Create())
            {
                key = aes.Key;
                iv = aes.IV;
                using (var stream = new GfCryptoStream(encrypted, aes.CreateEncryptor(), CryptoStreamMode.Write, aes))
                {
                    stream.Write(data, 0, data.Length);
                }
            }

            // Disposing the stream also closed the MemoryStream it wrote to. ToArray still works
            // on a closed MemoryStream, which is why it is used below.
            Assert.False(encrypted.CanRead);

            var decrypted = new MemoryStream();
            var aesRead = Aes.Create();
            // Decrypts a copy of the ciphertext with the key and IV saved from the encrypting Aes
            // instance.
            using (var stream = new GfCryptoStream(new MemoryStream(encrypted.ToArray()), aesRead.CreateDecryptor(key, iv), CryptoStreamMode.Read, aesRead))
            {
                stream.CopyTo(decrypted);
            }

            Assert.Equal(data, decrypted.ToArray());
        }
    }
}
