/*
 * Extends CryptoStream so that disposing it also disposes the transform and the algorithm object
 * passed to the constructor. A CryptographicException raised by the base disposal does not
 * propagate; in that case, when disposing, the wrapped stream is disposed directly instead. The
 * caller hands ownership of the stream, transform and algorithm to this object, and all three are
 * released together.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Peltara.Framework.Cryptography
{
	/// <summary>
	///     This class extends the <see cref="CryptoStream" /> class to make Stream disposal work properly under mono 4.2.3.
	///     There's a bug in 4.2.3 when you dispose of a CryptoStream it calls Dispose on its stream under normal circumstances,
	///     well on mono it doesn't.
	///     This intercepts the error that mono triggers in certain circumstances and disposes the underlying stream for it.
	///     This prevents a memory leak in our code.
	/// </summary>
	public class GfCryptoStream : CryptoStream
	{
		#region Private Members

		/// <summary>
		///     The <see cref="SymmetricAlgorithm" />
		/// </summary>
		private readonly IDisposable algorithm;

		/// <summary>
		///     The <see cref="ICryptoTransform" />
		/// </summary>
		private readonly ICryptoTransform transform;

		/// <summary>
		///     The underlying <see cref="Stream" />
		/// </summary>
		private readonly Stream underlyingStream;

		#endregion

		#region Constructor

		/// <summary>
		///     Constructor
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="transform"></param>
		/// <param name="mode"></param>
		/// <param name="algorithm"></param>
		public GfCryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode, IDisposable algorithm)
			: base(stream, transform, mode)
		{
			this.transform = transform;
			this.algorithm = algorithm;
			this.underlyingStream = stream;
		}

		#endregion

		#region Public Methods

		/// <summary>
		///     Dispose method. Catches a mono error (introduced in v4.2.3), and disposes of the underlying stream properly under
		///     those circumstances.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// The base disposal runs first, while the transform and algorithm are still
				// undisposed, so it can finish the transform before they are released.
				base.Dispose(disposing);
			}
			catch (CryptographicException)
			{
				//SOC-599 Handling a mono-specific CryptoStream error by disposing of the stream manually instead.
				if (disposing)
				{
					underlyingStream.Dispose();
				}
			}

			// This block runs whether or not the base disposal threw, so the transform and
			// algorithm are released on every disposing call. The finalizer path, where disposing
			// is false, touches none of these managed objects.
			if (disposing)
			{
				if (transform != null)
				{
					transform.Dispose();
				}

				if (algorithm != null)
				{
					algorithm.Dispose();
				}
			}
		}

		#endregion
	}
}
