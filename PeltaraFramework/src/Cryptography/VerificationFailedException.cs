using System;

namespace Peltara.Framework.Cryptography
{
	/// <summary>
	///     Thrown when a signature cannot be verified.
	/// </summary>
	public class VerificationFailedException : Exception
	{
		#region Constructor

		/// <summary>
		///     Constructor
		/// </summary>
		public VerificationFailedException(string message, Exception innerException)
			: base(message, innerException) {}

		#endregion
	}
}
