using System;

namespace Peltara.Framework.Cryptography
{
	/// <summary>
	///     Thrown when encryption keys have already been set.
	/// </summary>
	public class KeyAlreadySetException : Exception
	{
		#region Constructor

		/// <summary>
		///     Constructor
		/// </summary>
		public KeyAlreadySetException(string message)
			: base(message) {}

		#endregion
	}
}
