/*
 * Produces password hashes and salts. HashPassword picks an algorithm by PasswordType: unsalted
 * SHA-1 for one type, or PBKDF2 with the caller's salt, 64000 iterations and 32 output bytes for
 * another. It refuses external passwords. CreateSalt fills a buffer from the cryptographic random
 * generator for use as that salt. To reproduce a stored PBKDF2 hash, the same salt must be passed
 * back, so it has to be kept alongside the hash.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Peltara.Framework.Enums;

namespace Peltara.Framework.Cryptography
{
	public static class PasswordHelper
	{
		#region Private Members

		/// <summary>
		///     The number of salt bytes to generate
		/// </summary>
		private const int SaltBytes = 32;

		/// <summary>
		///     The number of hash bytes to generate
		/// </summary>
		private const int HashBytes = 32;

		/// <summary>
		///     The number of PBKDF2 iterations to perform
		/// </summary>
		private const int Pbkdf2Iterations = 64000;
		#endregion


		#region public Methods

		/// <summary>
		///     Hashes the password based on the supplied type and returns the resulting hash.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if the type is unsupported.</exception>
		/// <param name="type">The hashing type to perform.</param>
		/// <param name="password">The password.</param>
		/// <param name="salt">The password salt.</param>
		/// <returns>A byte array containing the password hash.</returns>
		public static byte[] HashPassword(PasswordType type, string password, byte[] salt = null)
		{
			switch (type)
			{
				case PasswordType.Sha1WithoutSalt:
					return ComputeSha1Hash(password);
				case PasswordType.Pbkdf2:
					// The salt parameter defaults to null, and a null salt makes ComputePbkdf2Hash
					// throw ArgumentNullException, so PBKDF2 callers must pass one, for example
					// from CreateSalt. Changing the iteration or length constants changes every
					// result, so previously stored hashes would no longer match.
					return ComputePbkdf2Hash(password, salt, Pbkdf2Iterations, HashBytes);
				case PasswordType.External:
					throw new NotSupportedException("Cannot hash external passwords!");

				default:
					throw new ArgumentOutOfRangeException("type", type, null);
			}
		}

		/// <summary>
		///     Creates a random salt value for password hashing.
		/// </summary>
		/// <param name="saltLength">The length of the salt. Default is 32 bytes.</param>
		/// <returns>A byte array containing the salt value.</returns>
		public static byte[] CreateSalt(int saltLength = SaltBytes)
		{
			// Zero or negative lengths fall back to 32, so CreateSalt(0) and CreateSalt(-5) both
			// return 32 random bytes.
			var salt = new byte[saltLength > 0 ? saltLength : SaltBytes];
			using (var provider = new RNGCryptoServiceProvider())
			{
				provider.GetBytes(salt);
			}

			return salt;
		}
		#endregion

		#region private methods

		/// <summary>
		///     Computes the SHA-1 hash of a string.
		///     Used for legacy Web/IoS passwords only and should NOT be used for new passwords.
		/// </summary>
		/// <param name="password">The string to be hashed.</param>
		/// <returns>A byte array containing the SHA hash.</returns>
		private static byte[] ComputeSha1Hash(string password)
		{
			var passBytes = Encoding.ASCII.GetBytes(password);
			using (HashAlgorithm algorithm = new SHA1CryptoServiceProvider())
			{
				// The result is always 20 bytes, the SHA-1 digest length, and the same password
				// always gives the same bytes.
				return algorithm.ComputeHash(passBytes);
			}
		}

		/// <summary>
		///     Computes the PBKDF2 hash of a string with a specific salt value.
		/// </summary>
		/// <param name="password">The string to be hashed.</param>
		/// <param name="salt">The password salt.</param>
		/// <param name="iterations">The number of PBKDF2 iterations to perform.</param>
		/// <param name="outputBytes">The number of hash bytes to perform</param>
		/// <returns>A byte array containing the PBKDF2 hash.</returns>
		private static byte[] ComputePbkdf2Hash(string password, byte[] salt, int iterations = Pbkdf2Iterations, int outputBytes = HashBytes)
		{
			if (salt == null)
			{
				throw new ArgumentNullException("salt");
			}

			using (var algorithm = new Rfc2898DeriveBytes(password, salt, iterations))
			{
				// This constructor uses HMAC-SHA1 as the PBKDF2 pseudo-random function, and
				// GetBytes(32) returns the first 32 bytes of derived output.
				return algorithm.GetBytes(outputBytes);
			}
		}

		#endregion
	}
}
