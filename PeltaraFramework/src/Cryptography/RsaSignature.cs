/*
 * Signs and verifies UTF-8 text with RSA over a SHA-512 digest, carrying the signature as a Base64
 * string. Sign needs a provider holding the private key, which GetPrivateKey builds from an XML
 * key string. Verify needs only the public key, from GetPublicKey. Verify must receive exactly the
 * same text that was signed, since any change to its bytes makes the check fail.
 */
using System;
using System.Security.Cryptography;
using System.Text;

// -----------------------------------------------------------------------
//     See https://security.stackexchange.com/questions/17903/in-public-key-cryptography-is-the-encryption-key-always-public
// -----------------------------------------------------------------------
namespace Peltara.Framework.Cryptography
{
	/// <summary>
	///     RSA only class. Enables value (typically as JSON format) to be sent as Base64 string with a signature alongside to
	///     prove the source.
	/// </summary>
	public static class RsaSignature
	{
		#region Private Members

		/// <summary>
		///     The has type to apply when signing.
		///     See MapNameToOID
		/// </summary>
		private const string HashType = "SHA512";
		#endregion

		#region Public Methods

		/// <summary>
		///     Verifies a message with a signature we created is correct and returns true if so.
		///     The signature must be a Base64 string.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="signatureBase64"></param>
		/// <param name="rsa"></param>
		/// <returns></returns>
		public static bool Verify(string value, string signatureBase64, RSACryptoServiceProvider rsa)
		{
			// A well-formed signature that does not match makes VerifyData return false. Malformed
			// Base64, a null argument or a key error is wrapped in VerificationFailedException
			// instead.
			try
			{
				var encoder = new UTF8Encoding();

				var originalData = encoder.GetBytes(value);
				var signedData = Convert.FromBase64String(signatureBase64);

				return rsa.VerifyData(
					originalData,
					CryptoConfig.MapNameToOID(HashType),
					signedData);
			}
			catch (Exception exception)
			{
				throw new VerificationFailedException("Failed to verify signature!", exception);
			}
		}

		/// <summary>
		///     Signs a string with the private key and returns the signature as a Base64 string.
		/// </summary>
		/// <param name="value">String value (usually JSON) to sign.</param>
		/// <param name="rsa"></param>
		/// <returns></returns>
		public static string Sign(string value, RSACryptoServiceProvider rsa)
		{
			var encoder = new UTF8Encoding();

			var originalData = encoder.GetBytes(value);
			// MapNameToOID turns the hash name into the OID the provider expects. Sign and Verify
			// share HashType, so changing it would stop existing signatures from verifying.
			var signedData = rsa.SignData(
				originalData,
				CryptoConfig.MapNameToOID(HashType));

			return Convert.ToBase64String(signedData);
		}

		public static RSACryptoServiceProvider GetPublicKey(string publicKeyString)
		{
			var publicRsa = new RSACryptoServiceProvider();
			publicRsa.FromXmlString(publicKeyString);
			// With persistence off, the imported key is not kept in the key container once the
			// provider is released; the returned provider is owned by the caller.
			publicRsa.PersistKeyInCsp = false;
			return publicRsa;
		}

		public static RSACryptoServiceProvider GetPrivateKey(string privateKeyString)
		{
			var privateRsa = new RSACryptoServiceProvider();
			privateRsa.FromXmlString(privateKeyString);
			privateRsa.PersistKeyInCsp = false;
			return privateRsa;
		}

		#endregion
	}
}
