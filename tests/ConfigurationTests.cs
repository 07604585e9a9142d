/*
 * Checks how the master configuration loads and resolves settings, and how the server settings
 * derive paths, URLs and proxy use from it. Each test writes and loads its own XML file with a
 * global section and an application section, replacing the static configuration state. The
 * collection attribute runs these tests one at a time. The constructor and Dispose clear and then
 * restore the environment variables, the HTTP context accessor and the default web proxy, so no
 * test leaks state into another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Peltara.Framework.Configuration;
using Peltara.Framework.CustomTypes;
using Xunit;

namespace Peltara.Framework.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, which matters because every test
    /// here replaces process-wide configuration, environment variables or the default proxy.
    /// </summary>
    [Collection("MasterConfig")]
    public class ConfigurationTests : IDisposable
    {
        private const string App = "TestApp";
        private readonly string file = Path.GetFullPath("test-master.config");
        /// <summary>
        /// Captured when the instance is built so Dispose can put back what a test overwrote; xUnit
        /// builds a new instance for every test.
        /// </summary>
        private readonly string containerVariable = Environment.GetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER");
        private readonly string pathVariable = Environment.GetEnvironmentVariable("MainServerPath");
        private readonly IWebProxy proxy = WebRequest.DefaultWebProxy;

        public ConfigurationTests()
        {
            // Cleared so MainServerPath is read from the configuration; only the container test
            // sets it again.
            Environment.SetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER", null);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER", containerVariable);
            Environment.SetEnvironmentVariable("MainServerPath", pathVariable);
            MasterConfig_Server.SetHttpContextAccessor(null);
            WebRequest.DefaultWebProxy = proxy;
        }

        /// <summary>
        /// Writes one file holding a global section and a section whose type is App, then loads it
        /// for App, so the second section holds the application's own settings.
        /// </summary>
        private void Init(Dictionary<string, string> global, Dictionary<string, string> application)
        {
            string Section(string name, Dictionary<string, string> values)
            {
                var adds = string.Empty;
                foreach (var pair in values)
                    adds += $"<add key=\"{pair.Key}\" value=\"{pair.Value}\" />";
                return $"<section type=\"{name}\">{adds}</section>";
            }

            File.WriteAllText(file, $"<configuration>{Section("global", global)}{Section(App, application)}</configuration>");
            MasterConfig.Init(file, App);
        }

        private void InitServer(Dictionary<string, string> application)
        {
            Init(new Dictionary<string, string>(), application);
        }

        [Fact]
        public void AppConfig_Get_ConvertsTypedValuesAndFallsBack()
        {
            // This test never calls Init. Get converts to the type of the default: an int 3 for
            // Retries, a DateTime for Start, and the default 7 for a missing key.
            Assert.Equal(3, AppConfig.Get("Retries", 0));
            Assert.Equal(new DateTime(2024, 3, 5, 10, 30, 0), AppConfig.Get("Start", DateTime.MinValue));
            Assert.Equal(7, AppConfig.Get("Missing", 7));
            // Unlike GetConfigSecure below, a value that can't become the default's type throws
            // instead of falling back.
            Assert.Throws<ArgumentOutOfRangeException>(() => AppConfig.Get("Retries", new GfSimpleDate(2024, 1, 1)));
        }

        [Fact]
        public void MasterConfig_Init_ApplicationValueWinsOverGlobal()
        {
            Init(new Dictionary<string, string> { ["Shared"] = "global", ["GlobalOnly"] = "5", ["BadInt"] = "1", ["BadBool"] = "true" },
                 new Dictionary<string, string> { ["Shared"] = "app", ["BadInt"] = "x", ["BadBool"] = "maybe" });

            // Shared is set in both sections and the application value wins; GlobalOnly comes from
            // the global section and is converted to int.
            Assert.Equal("app", MasterConfig.Instance.GetConfigSecure("Shared", "default"));
            Assert.Equal(5, MasterConfig.Instance.GetConfigSecure("GlobalOnly", 0));
            Assert.Equal("default", MasterConfig.Instance.GetConfigSecure("Missing", "default"));
            // BadInt and BadBool parse in the global section but not in the application section.
            // The expected results are the given defaults, not the global values, so an unparsable
            // application value is not replaced by the global one.
            Assert.Equal(-1, MasterConfig.Instance.GetConfigSecure("BadInt", -1));
            Assert.False(MasterConfig.Instance.GetConfigSecure("BadBool", false));
        }

        [Fact]
        public void MasterConfig_Init_MissingFileThrows()
        {
            Assert.Throws<FileNotFoundException>(() => MasterConfig.Init(Path.GetFullPath("no-such-master.config"), App));
        }

        [Fact]
        public void MasterConfig_Instance_InitialisesFromAppSettings()
        {
            File.WriteAllText(MasterConfig.MasterConfigFile, "<configuration><app type=\"AutoApp\"><add key=\"Name\" value=\"auto\" /></app></configuration>");
            // Clears the private cached instance so the next Instance access loads from
            // MasterConfigFile again. The test expects the section named by type AutoApp to be
            // used without an Init call, even though its element is named app.
            typeof(MasterConfig).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Assert.Equal("auto", MasterConfig.Instance.GetConfigSecure("Name", string.Empty));
        }

        [Fact]
        public void MasterConfig_CustomProxyUrl_SetsDefaultWebProxy()
        {
            // The bypass list uses both ; and | as separators with an empty entry between them,
            // and the test expects exactly two hosts.
            InitServer(new Dictionary<string, string> { ["CustomProxyUrl"] = "http://proxy.test:8080/", ["CustomProxyBypassList"] = "local.test;|intranet.test" });

            var webProxy = Assert.IsType<WebProxy>(WebRequest.DefaultWebProxy);
            Assert.Equal(new Uri("http://proxy.test:8080/"), webProxy.Address);
            Assert.Equal(new[] { "local.test", "intranet.test" }, webProxy.BypassList);
        }

        [Fact]
        public void MasterConfigServer_DerivesPathsAndUrls()
        {
            var root = Path.Combine(Path.GetTempPath(), "gv");
            InitServer(new Dictionary<string, string> { ["MainServerPath"] = root, ["MainServerURL"] = "http://server.test/gv2", ["DataSubDir"] = "files" });

            // With DataSubDir set to files, the data path is root/files. Per-customer paths and
            // URLs append the customer number, then further parts such as offline and the box
            // number.
            Assert.Equal(Path.Combine(root, "files"), MasterConfig_Server.MainServerPath_Data);
            Assert.Equal(Path.Combine(root, "files", "42", "offline", "7"), MasterConfig_Server.ActPath_BoxOffline(42, 7));
            Assert.Equal("http://server.test/gv2/files/42", MasterConfig_Server.ActURL_CustomerData(42));
        }

        [Fact]
        public void MasterConfigServer_MainServerURL_FollowsRequestPath()
        {
            InitServer(new Dictionary<string, string> { ["MainServerURL"] = "http://server.test/gv2" });
            var accessor = new HttpContextAccessor();
            MasterConfig_Server.SetHttpContextAccessor(accessor);

            // No HttpContext is set yet, so the configured URL comes back unchanged.
            Assert.Equal("http://server.test/gv2", MasterConfig_Server.MainServerURL);

            accessor.HttpContext = new DefaultHttpContext();
            accessor.HttpContext.Request.Path = "/site/GV2/api/x";
            // The request path contains gv2, the configured URL's last segment, in a different
            // case. The URL becomes the request path up to and including that segment.
            Assert.Equal("/site/GV2", MasterConfig_Server.MainServerURL);

            accessor.HttpContext.Request.Path = "/site/api/x";
            // Without that segment in the request path, it falls back to the configured URL.
            Assert.Equal("http://server.test/gv2", MasterConfig_Server.MainServerURL);
        }

        [Fact]
        public void MasterConfigServer_LoginBanPeriodsSeconds_ParsesSetting()
        {
            // The parsed list is cached in a static field; clearing it forces a fresh parse of
            // this test's setting.
            typeof(MasterConfig_Server).GetField("loginBanPeriodsSecondsList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            InitServer(new Dictionary<string, string> { ["LoginBanPeriodsSeconds"] = "0, 10;;30" });

            // Commas and semicolons both separate entries, spaces are ignored, and the empty entry
            // between the two semicolons is dropped: "0, 10;;30" gives 0, 10, 30.
            Assert.Equal(new List<int> { 0, 10, 30 }, MasterConfig_Server.LoginBanPeriodsSeconds);
        }

        [Fact]
        public void MasterConfigServer_MainServerPath_ComesFromDockerInContainer()
        {
            InitServer(new Dictionary<string, string> { ["MainServerPath"] = "configured" });
            Environment.SetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER", "true");
            Environment.SetEnvironmentVariable("MainServerPath", "from-container");

            // Inside a container the environment variable overrides the configured value; Dispose
            // restores both variables afterwards.
            Assert.Equal("from-container", MasterConfig_Server.MainServerPath);
        }
    }
}
