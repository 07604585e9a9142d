/*
 * Loads a shared XML settings file once into a static key/value map and exposes typed accessors
 * over it that fall back to defaults. The constructor reads every add element, keeps those in the
 * global section or the application's section, and merges them so the application's entries win.
 * Init builds the instance and then applies the proxy settings to WebRequest.DefaultWebProxy.
 * Instance calls Init lazily from appSettings on first use. Every static property goes through
 * Instance and a GetConfigSecure overload, which returns the caller's default when a key is absent
 * or cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Peltara.Framework.Configuration
{
	public class MasterConfig
	{
		#region Private Members

		/// <summary>
		///     Private Instance of the master config
		/// </summary>
		private static MasterConfig instance;

		/// <summary>
		///     The application name to use in the "application" attribute in master.config
		/// </summary>
		private readonly string application;

		private readonly string fullPath;

		/// <summary>
		/// This field is static, so each constructor run replaces the map seen by every instance.
		/// It stays null until a constructor with a path has run.
		/// </summary>
		private static Dictionary<string, string> dicSettings;
		#endregion

		#region Constructor

		/// <summary>
		///     Initializes a new instance of the <see cref="MasterConfig" /> class.
		///     Protected due to static method override requirement.
		/// </summary>
		protected MasterConfig() {}

		protected MasterConfig(string fullPath, string application)
		{
			this.fullPath = fullPath;
			this.application = application;

			// Both checks run before the file is parsed, so when they throw, Init never assigns
			// instance and the previous instance and map are kept.
			if (string.IsNullOrWhiteSpace(fullPath))
			{
				throw new FileNotFoundException("No master.config file defined!");
			}

			if (!File.Exists(fullPath))
			{
				throw new FileNotFoundException("File <" + fullPath + "> not found");
			}

			//Load the xml file then select only the "add" elements.
			var centralConfigDoc = XDocument.Load(this.fullPath);
			// //add matches add elements at any depth, and each element's section comes from its
			// parent's type attribute. Elements in other sections and elements with a blank key
			// are dropped. Suppose global has Timeout=30 and Url=x, and the application section
			// has Timeout=60: the map becomes Timeout=60, Url=x. Within one section, the first
			// element in document order wins. An application element with no value attribute falls
			// through to the global value.
			var addNodes = centralConfigDoc.XPathSelectElements("//add");

			//Select the values we want to work with.
			var addNodeValues = addNodes.Select(x => new
			                                         {
				                                         Section = x.Parent.Attribute("type")?.Value,
				                                         Setting = x.Attribute("key")?.Value,
				                                         Value = x.Attribute("value")?.Value
			                                         });

			//Remove any values with certain conditions set.
			var addNodeValuesList = addNodeValues.Where(x => new[]
			                                                 {"global", application}.Contains(x.Section) && !string.IsNullOrWhiteSpace(x.Setting))
			                                     .ToList();

			//Group the keys together.
			var groups = addNodeValuesList.GroupBy(x => x.Setting);

			//Store the values in a dictionary. Only one value per key/setting is allowed (for now)
			//No key should ever have more than one value, any duplicates are invalid and should not be present.
			//The configuration rule is that app-specific configs should ALWAYS take priority over globals to pemit customization when required.
			dicSettings = groups.ToDictionary(x => x.Key,
			                                 x => x.FirstOrDefault(y => y.Section == application)?.Value ?? x.FirstOrDefault(y => y.Section == "global")?.Value);
		}
		#endregion

		#region Public static

		/// <summary>
		/// Flag indicating whether the MasterConfig has been initialized.
		/// </summary>
		public static bool IsInitialized => instance != null;

		/// <summary>
		/// Gets the master config instance.
		/// </summary>
		public static MasterConfig Instance
		{
			get
			{
				if (instance == null)
				{
					// On first access, MasterConfigDir is used as the full file path and
					// MasterConfigType as the application name. If Init throws, instance stays
					// null and the next access tries again.
					Init(ConfigurationManager.AppSettings["MasterConfigDir"], ConfigurationManager.AppSettings["MasterConfigType"]);
				}

				return instance;
			}
		}

		/// <summary>
		/// Returns the raw appSettings value that Instance uses as the file path, without loading
		/// the file.
		/// </summary>
		public static string MasterConfigFile => ConfigurationManager.AppSettings["MasterConfigDir"];

		#region DB Connection Strings

		/// <summary>
		///     Gets the database connection string.
		/// </summary>
		/// <value>The database connection string.</value>
		public static string ConnectionString => Instance.GetConfigSecure("DB:default", string.Empty);
		public static string ConnectionStringSoc => Instance.GetConfigSecure("DB:SOC", string.Empty);
		public static string ConnectionStringReportData => Instance.GetConfigSecure("DB:ReportData", string.Empty);
		/// <summary>
		/// An unset staging key reuses the ReportData connection string; both default to empty.
		/// </summary>
		public static string ConnectionStringStagingReportData => Instance.GetConfigSecure("DB:StagingReportData", ConnectionStringReportData);

		/// <summary>
		///     Command Timeout for the SqlCommand (Seconds)
		/// </summary>
		public static int SqlCommandTimeout_Seconds 
			=> Instance.GetConfigSecure("SqlCommandTimeout_Seconds", 30);

		/// <summary>
		///     Command Timeout for EF queries (Seconds)
		///     Null for not using the custom timeout.
		/// </summary>
		public static int? EntityFrameworkCommandTimeout_Seconds
			=> Instance.GetConfigSecure("EntityFrameworkCommandTimeout_Seconds", -1) is var timeout &&
			   timeout > 0 ? timeout : (int?) null;

		/// <summary>
		///     Flag to indicate whether Entity Framework should log queries.
		/// </summary>
		public static bool LogEntityFrameworkQueries
		{
			get
			{
				try
				{
					// GetConfigSecure already absorbs lookup and parse errors. This catch also
					// covers Instance throwing when the file is blank or missing, so the flag
					// reads false instead of failing.
					return Instance.GetConfigSecure("LogEntityFrameworkQueries", false);
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>
		///     Command Timeout to use for Sql Commands that are known to be long-running. (Seconds)
		/// </summary>
		public static int LongRunningSqlCommandTimeout_Seconds
			=> Math.Max(Instance.GetConfigSecure("LongRunningSqlCommandTimeout_Seconds", 300), SqlCommandTimeout_Seconds);

		#endregion

		#region HTTP Proxy Details

		public static bool DisableSystemDefaultProxy
			=> Instance.GetConfigSecure("DisableSystemDefaultProxy", false);

		public static string CustomProxyUrl
			=> Instance.GetConfigSecure("CustomProxyUrl", string.Empty);

		public static string CustomProxyUsername
			=> Instance.GetConfigSecure("CustomProxyUsername", string.Empty);

		public static string CustomProxyPassword
			=> Instance.GetConfigSecure("CustomProxyPassword", string.Empty);

		public static bool UseDefaultNetworkCredentials
			=> Instance.GetConfigSecure("UseDefaultNetworkCredentials", false);

		/// <summary>
		/// Entries may be separated by ';' or '|' and blank entries are dropped, so "a;;b|c" gives
		/// three entries. An unset key gives an empty array.
		/// </summary>
		public static string[] CustomProxyBypassList
			=> Instance.GetConfigSecure("CustomProxyBypassList", string.Empty)
			           .Split(new[]
			                  {";", "|"}, StringSplitOptions.RemoveEmptyEntries)
			           .ToArray();

		#endregion

		/// <summary>
		/// Every call replaces instance and the shared map, then reapplies the proxy settings. The
		/// property reads below go through Instance, which is now set, so they read the file just
		/// loaded.
		/// </summary>
		public static void Init(string fullPath, string application)
		{
			instance = new MasterConfig(fullPath, application);

			// A custom proxy URL takes precedence, and DisableSystemDefaultProxy is consulted only
			// when no URL is set. With neither set, the process-wide default proxy is left
			// untouched. A malformed URL makes new Uri throw after instance has already been
			// replaced.
			if (!string.IsNullOrWhiteSpace(CustomProxyUrl))
			{
				var proxy = new WebProxy(new Uri(CustomProxyUrl))
				            {
					            BypassList = CustomProxyBypassList
				            };

				// An explicit username takes priority over UseDefaultNetworkCredentials, and the
				// password may be empty.
				if (!string.IsNullOrWhiteSpace(CustomProxyUsername))
				{
					proxy.Credentials = new NetworkCredential(CustomProxyUsername, CustomProxyPassword);
				}
				else if (UseDefaultNetworkCredentials)
				{
					proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
				}

				WebRequest.DefaultWebProxy = proxy;
			}
			else if (DisableSystemDefaultProxy)
			{
				WebRequest.DefaultWebProxy = null;
			}
		}

		#endregion

		#region Protected

		/// <summary>
		/// Returns null for an absent key. A key whose chosen entry has no value attribute also
		/// maps to null, so both cases lead callers to their default.
		/// </summary>
		protected string GetConfigValue(string key)
		{
			if (dicSettings.ContainsKey(key))
			{
				return dicSettings[key];	
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		///     Gets the config from master.config, returning the default value if it is missing or not accessible.
		/// </summary>
		/// <param name="setting">The setting.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns></returns>
		public string GetConfigSecure(string setting, string defaultValue)
		{
			//even if the key exists in master.config & is not but a valid type, use a default key if not accessible.
			try
			{
				var val = GetConfigValue(setting);

				if (val != null)
				{
					return val;
				}
			}
			catch {}

			return defaultValue;
		}

		/// <summary>
		///     Obtains a configuration setting and converts it to a double.
		/// </summary>
		/// <param name="setting">The configuration setting. Lookup is case-sensitive.</param>
		/// <param name="defaultValue">The default value to return if the configuration setting does not exist or cannot be converted.</param>
		/// <returns></returns>
		public double GetConfigSecure(string setting, double defaultValue)
		{
			try
			{
				var val = GetConfigValue(setting);

				if (val != null)
				{
					// Parsed with the invariant culture, so "2.5" reads as 2.5 whatever the thread
					// culture.
					return System.Convert.ToDouble(val, CultureInfo.InvariantCulture);
				}
			}
			catch {}

			return defaultValue;
		}

		/// <summary>
		///     Obtains a configuration setting and converts it to an integer.
		/// </summary>
		/// <param name="setting">The configuration setting. Lookup is case-sensitive.</param>
		/// <param name="defaultValue">The default value to return if the configuration setting does not exist or cannot be converted.</param>
		/// <returns></returns>
		public int GetConfigSecure(string setting, int defaultValue)
		{
			try
			{
				var val = GetConfigValue(setting);

				if (val != null)
				{
					// A non-numeric or out-of-range value such as "3000000000" throws inside the
					// try, and the default is returned.
					return System.Convert.ToInt32(val);
				}
			}
			catch {}

			return defaultValue;
		}

		/// <summary>
		///     Obtains a configuration setting and converts it to a boolean.
		/// </summary>
		/// <param name="setting">The configuration setting. Lookup is case-sensitive.</param>
		/// <param name="defaultValue">The default value to return if the configuration setting does not exist or cannot be converted.</param>
		/// <returns></returns>
		public bool GetConfigSecure(string setting, bool defaultValue)
		{
			try
			{
				var val = GetConfigValue(setting);

				if (val != null)
				{
					// Accepts "true" or "false" in any letter case, with surrounding whitespace
					// allowed. Values such as "1" or "yes" throw inside the try and yield the
					// default.
					return System.Convert.ToBoolean(val);
				}
			}
			catch {}

			return defaultValue;
		}

		#endregion
	}
}
