using System;

namespace Peltara.Framework.Configuration
{
	/// <summary>
	///     Container settings, read from the environment.
	/// </summary>
	public static class Docker
	{
		/// <summary>
		///     True when DOTNET_RUNNING_IN_CONTAINER is "true", as .NET's container images set it.
		/// </summary>
		public static bool RunningInDocker
			=> Environment.GetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER") == "true";

		/// <summary>
		///     The MainServerPath environment variable.
		/// </summary>
		public static string MainServerPath => Environment.GetEnvironmentVariable("MainServerPath");
	}
}
