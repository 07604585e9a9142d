/*
 * Exposes server settings as static read-only properties, each looked up by key through the base
 * class's Instance.GetConfigSecure, with the default written beside it and read again on every
 * access. Path and URL properties build on each other: MainServerPath and MainServerURL lead to
 * the data folder, which leads to the updates, import and export folders and the per-customer,
 * offline and per-box folders at the end. MainServerURL is taken from the current request path
 * once SetHttpContextAccessor has been called and a request is active; otherwise it comes from
 * configuration. LoginBanPeriodsSeconds is the only property that keeps its parsed result in a
 * static field.
 */
#region Usings
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
#endregion

namespace Peltara.Framework.Configuration
{
    /// <summary>
    /// Every member is static and reads its values through Instance, which is inherited from
    /// MasterConfig, so callers never need an object of this class.
    /// </summary>
    public class MasterConfig_Server : MasterConfig
    {

        #region Members


        /// <summary>
        /// Shared by every caller in the process; while it is null, MainServerURL falls back to the
        /// configured MainServerURL value.
        /// </summary>
        private static IHttpContextAccessor httpContextAccessor;


        /// <summary>
        /// Holds the parsed LoginBanPeriodsSeconds list after the first successful read, and later
        /// reads return this same list object.
        /// </summary>
        private static List<int> loginBanPeriodsSecondsList;

        #endregion


        #region Methods

        /// <summary>
        /// Being protected, the constructor can only be called from derived classes, which matches
        /// the static-only use of the members.
        /// </summary>
        protected MasterConfig_Server()
        {
        }
        #endregion

        #region Properties
        public static string MainServerPath
        {
            get
            {
                // When running in Docker, the value from the Docker class is returned and the
                // MainServerPath configuration key is not read at all.
                if (Docker.RunningInDocker)
                {
                    return Docker.MainServerPath;
                }
                return Instance.GetConfigSecure("MainServerPath", @"C:\GVServer2");
            }
        }

        /// <summary>
        /// Call this during startup to make MainServerURL follow the path of the current request;
        /// until then MainServerURL reads configuration only.
        /// </summary>
        public static void SetHttpContextAccessor(IHttpContextAccessor contextAccessor)
        {
            httpContextAccessor = contextAccessor;
        }

        /// <summary>
        /// Unlike MainServerURL, this always returns the configured value and never looks at the
        /// current request.
        /// </summary>
        public static string MainServerURLMasterConfig
        {
            get { return Instance.GetConfigSecure("MainServerURL", "http://localhost/gv2"); }
        }

        public static string MainServerURL
        {
            get
            {
                // Without an accessor there is no request to inspect, so the configured value is
                // used.
                if (httpContextAccessor == null)
                {
                    return Instance.GetConfigSecure("MainServerURL", "http://localhost/gv2");
                }
                try
                {
                    // Outside a request, for example on a background thread, HttpContext is null
                    // and the configured value is used.
                    if (httpContextAccessor.HttpContext != null)
                    {
                        string requestPath = httpContextAccessor.HttpContext.Request.Path;
                        // The match ignores case and uses the first occurrence, so "/app/GV2/page"
                        // gives index 4.
                        var index = requestPath.IndexOf("/gv2", StringComparison.InvariantCultureIgnoreCase);
                        if (index < 0)
                        {
                            return Instance.GetConfigSecure("MainServerURL", "http://localhost/gv2");
                        }
                        // The result keeps everything up to and including the four characters of
                        // "/gv2". For example, "/gv2/webservices/x" gives index 0 and returns
                        // "/gv2", and "/app/GV2/page" gives "/app/GV2". The result is a request
                        // path, not a full URL with scheme and host.
                        return requestPath.Substring(0, index + 4);
                    }
                    return Instance.GetConfigSecure("MainServerURL", "http://localhost/gv2");
                }
                catch
                {
                    // Any exception raised while reading the request falls back to the configured
                    // URL instead of reaching the caller.
                    return Instance.GetConfigSecure("MainServerURL", "http://localhost/gv2");
                }
            }
        }

        public static string MainWebRootPath
        {
            get { return Instance.GetConfigSecure("MainWebRootPath", string.Empty); }
        }

        public static string MainServerPath_Data
        {
            // With the defaults this gives C:\GVServer2\data, and it follows MainServerPath inside
            // Docker as well.
            get { return Path.Combine(MainServerPath, DataSubDir); }
        }

        public static string MainServerURL_Data
        {
            // The URL is joined with a plain "/" rather than Path.Combine, so "/gv2" and "data"
            // give "/gv2/data".
            get { return MainServerURL + "/" + DataSubDir; }
        }

        public static string MainServerURL_InternetSender
        {
            get {
                // The default is computed on each read from the current MainServerURL, so it can
                // differ from one request to the next.
                return Instance.GetConfigSecure("MainServerURL_InternetSender", MainServerURL + @"/webservices/IS/");
            }
        }

        public static string MainServerPath_Updates
        {
            get { return Path.Combine(MainServerPath_Data, UpdateSubDir); }
        }

        public static string MainServerURL_Updates
        {
            // With a request under "/gv2" this gives "/gv2/data/updates".
            get { return MainServerURL_Data + "/" + UpdateSubDir; }
        }

        public static string ComposerFontURL
        {
            // No separator is added, because the default sub-URL begins with "/". With "/gv2" this
            // gives "/gv2/fce/fonts/".
            get { return MainServerURL + ComposerFontSubURL; }
        }

        public static bool LogToConsole
        {
            get { return Instance.GetConfigSecure("LogToConsole", false); }
        }

        public static bool LogToFile
        {
            get { return Instance.GetConfigSecure("LogToFile", true); }
        }

        public static byte MaxLogLevel_Console
        {
            // The int setting is cast to byte; in the default unchecked context values above 255
            // wrap around, so 256 becomes 0.
            get { return (byte)Instance.GetConfigSecure("MaxLogLevel_Console", 3); }
        }

        public static byte MaxLogLevel_File
        {
            get { return (byte)Instance.GetConfigSecure("MaxLogLevel_File", 3); }
        }

        public static long MaxLogFilesizeInMegabytes
        {
            // The setting is in megabytes and converted to bytes: the default 50 gives 52,428,800.
            // Multiplying by 1024L first makes the arithmetic long, so large settings do not
            // overflow int.
            get { return Instance.GetConfigSecure("MaxLogFilesizeInMegabytes", 50) * 1024L * 1024; }
        }

        public static string ComposerFontDir
        {
            get
            {
                string xFontDir = Instance.GetConfigSecure("ComposerFontDir", string.Empty);
                // Only an empty setting triggers the fallback. With the default MainServerPath the
                // fallback is C:\GVServer2\fce\fonts.
                if (xFontDir == string.Empty)
                {
                    xFontDir = Path.Combine(MainServerPath, "fce", "fonts");
                }
                return xFontDir;
            }
        }

        public static string DataSubDir
        {
            get { return Instance.GetConfigSecure("DataSubDir", @"data"); }
        }

        public static string DownloadSubDir
        {
            get { return Instance.GetConfigSecure("DownloadSubDir", @"download"); }
        }

        public static string PlaylistSubDir
        {
            get { return Instance.GetConfigSecure("PlaylistSubDir", @"playlists"); }
        }

        public static string PlaytimesSubDir
        {
            get { return Instance.GetConfigSecure("PlaytimesSubDir", @"playtimes"); }
        }

        public static string PreviewSubDir
        {
            get { return Instance.GetConfigSecure("PreviewSubDir", @"previews"); }
        }

        public static string DatafilesSubDir
        {
            get { return Instance.GetConfigSecure("DatafilesSubDir", @"datafiles"); }
        }

        public static string ContentSubDir
        {
            get { return Instance.GetConfigSecure("ContentSubDir", "content"); }
        }

        public static string UploadSubDir
        {
            get { return Instance.GetConfigSecure("UploadSubDir", "upload"); }
        }

        public static string UploadFontSubDir
        {
            get { return Instance.GetConfigSecure("UploadFontSubDir", "uploadFont"); }
        }
        public static string UploadDashboardSubDir
        {
            get { return Instance.GetConfigSecure("UploadDashboardSubDir", "uploadDashboard"); }
        }

        public static string UploadMediaSubDir
        {
            get { return Instance.GetConfigSecure("UploadMediaSubDir", "uploadMedia"); }
        }

        public static string UploadInternSubDir
        {
            get { return Instance.GetConfigSecure("UploadInternSubDir", "uploadIntern"); }
        }

        public static string UploadThumbnailSubDir
        {
            get { return Instance.GetConfigSecure("UploadThumbnailSubDir", "uploadThumbnail"); }
        }

        public static string UpdateSubDir
        {
            get { return Instance.GetConfigSecure("UpdateSubDir", "updates"); }
        }

        public static string LogsSubDir
        {
            get { return Instance.GetConfigSecure("LogsSubDir", "logs"); }
        }

        public static string RemoteComposerMediaSubDir
        {
            get { return Instance.GetConfigSecure("RemoteComposerMediaSubDir", "media"); }
        }

        public static string ComposerFontSubURL
        {
            get { return Instance.GetConfigSecure("ComposerFontSubURL", @"/fce/fonts/"); }
        }

        public static string OfflineSubDir
        {
            get { return Instance.GetConfigSecure("OfflineSubDir", "offline"); }
        }

        public static string CompactDbSubDir
        {
            get { return Instance.GetConfigSecure("CompactDbSubDir", "compactDb"); }
        }

        public static string PackagesSubDir
        {
            get { return Instance.GetConfigSecure("PackagesSubDir", "packages"); }
        }

        public static string AttachmentsSubDir
        {
            get { return Instance.GetConfigSecure("AttachmentsSubDir", "attachments"); }
        }

        public static int ReleaseCPUTimeInThreads_Milliseconds
        {
            get { return Instance.GetConfigSecure("ReleaseCPUTimeInThreads_Milliseconds", 40); }
        }

        public static bool EnableCRCCheck_Contentfiles
        {
            get { return Instance.GetConfigSecure("EnableCRCCheck_Contentfiles", true); }
        }
        public static bool EnableCRCCheck_Datafiles
        {
            get { return Instance.GetConfigSecure("EnableCRCCheck_Datafiles", false); }
        }
        public static bool EnableCRCCheck_Updates
        {
            get { return Instance.GetConfigSecure("EnableCRCCheck_Updates", true); }
        }

        public static bool HQThumbEnabled
        {
            // True as soon as any of the five level keys is non-empty. Evaluation stops at the
            // first non-empty level, so later keys may not be read.
            get { return ((HQThumbLevel1 != string.Empty) || (HQThumbLevel2 != string.Empty) || (HQThumbLevel3 != string.Empty) || (HQThumbLevel4 != string.Empty) || (HQThumbLevel5 != string.Empty)); }
        }

        public static int HQThumbInterval
        {
            // The setting is in seconds and returned in milliseconds: the default 120 becomes
            // 120000.
            get { return Instance.GetConfigSecure("HQThumbInterval", 120) * 1000; }
        }

        public static string HQThumbLevel1
        {
            get { return Instance.GetConfigSecure("HQThumbLevel1", string.Empty); }
        }

        public static string HQThumbLevel2
        {
            get { return Instance.GetConfigSecure("HQThumbLevel2", string.Empty); }
        }

        public static string HQThumbLevel3
        {
            get { return Instance.GetConfigSecure("HQThumbLevel3", string.Empty); }
        }

        public static string HQThumbLevel4
        {
            get { return Instance.GetConfigSecure("HQThumbLevel4", string.Empty); }
        }

        public static string HQThumbLevel5
        {
            get { return Instance.GetConfigSecure("HQThumbLevel5", string.Empty); }
        }

        public static string ExportSubDir
        {
            get { return Instance.GetConfigSecure("ExportSubDir", @"export"); }
        }

        public static string SpotsSubDir
        {
            get { return Instance.GetConfigSecure("SpotsSubDir", @"spots"); }
        }

        public static int MonitoringInterval_Seconds
        {
            // The default 1800 seconds is 30 minutes.
            get { return Instance.GetConfigSecure("MonitoringInterval_Seconds", 1800); }
        }

        public static int Archiving_Interval_Seconds
        {
            // The default is 6*60*60 = 21600 seconds, which is six hours.
            get { return Instance.GetConfigSecure("Archiving_Interval_Seconds", 6*60*60); }
        }

        public static string ImportSubDir
        {
            get { return Instance.GetConfigSecure("ImportSubDir", @"import"); }
        }

        public static string MainServerPath_Import
        {
            // With the defaults this gives C:\GVServer2\data\import.
            get { return Path.Combine(MainServerPath_Data, ImportSubDir); }
        }

        public static string MainServerURL_Import
        {
            // With a request under "/gv2" this gives "/gv2/data/import".
            get { return MainServerURL_Data + "/" + ImportSubDir; }
        }

        public static bool TransferThumbnailsToBox
        {
            get { return Instance.GetConfigSecure("TransferThumbnailsToBox", false); }
        }

        public static int TransferThumbnailsToBox_HQThumbnailLevel
        {
            get { return Instance.GetConfigSecure("TransferThumbnailsToBox_HQThumbnailLevel", 0); }
        }

        public static int MaxCountOfScreenshotsToShow
        {
            get { return Instance.GetConfigSecure("MaxCountOfScreenshotsToShow", 20); }
        }

        public static string SmtpServer
        {
            get {
                return Instance.GetConfigSecure("SmtpServer",
                    "mail.vendor.example");
            }
        }

        public static string SmtpUser
        {
            get { return Instance.GetConfigSecure("SmtpUser", string.Empty); }
        }

        public static string SmtpPassword
        {
            get { return Instance.GetConfigSecure("SmtpPassword", string.Empty); }
        }

        public static string SmtpDomain
        {
            get { return Instance.GetConfigSecure("SmtpDomain", string.Empty); }
        }

        public static bool SmtpEnableSsl
        {
            get { return Instance.GetConfigSecure("SmtpEnableSsl", false); }
        }
        public static string PluginSubDir
        {
            get { return Instance.GetConfigSecure("PluginSubDir", "plugin"); }
        }

        public static string LicenseSubDir
        {
            get { return Instance.GetConfigSecure("LicenseSubDir", "lic"); }
        }

        public static string NewLicenseSubDir
        {
            get { return Instance.GetConfigSecure("NewLicenseSubDir", "new"); }
        }

        public static string IEP_ConfigFile
        {
            get {
                return Instance.GetConfigSecure("IEP_ConfigFile", @"C:\GVServer\IEP_Config.xml");
            }
        }

        public static int PasswordsExpirationDays
        {
            get { return Instance.GetConfigSecure("PasswordsExpirationDays", 0); }
        }

        public static int PasswordsHistoryCycles
        {
            get { return Instance.GetConfigSecure("PasswordsHistoryCycles", 0); }
        }

        public static int PasswordMaxInvalidLogins
        {
            get { return Instance.GetConfigSecure("PasswordMaxInvalidLogins", 0); }
        }

        public static string ActiveDirectoryDomain
        {
            get { return Instance.GetConfigSecure("ActiveDirectory Domain", "directory.example"); }
        }

        public static string ActiveDirectoryRootOu
        {
            get { return Instance.GetConfigSecure("ActiveDirectory RootOu", "ToDel-LDAP"); }
        }

        public static string UDCRootFolder
        {
            get { return Instance.GetConfigSecure("UDCRootFolder", string.Empty); }
        }

        public static string UDCRootUrl
        {
            get { return Instance.GetConfigSecure("UDCRootUrl", string.Empty); }
        }
        public static string FileExtensions_Video
        {
            // Extensions in this and the following FileExtensions settings are separated by "|".
            // The keys contain spaces, so they must be written the same way in configuration.
            get { return Instance.GetConfigSecure("FileExtensions Video", ".avi|.mpg|.mpeg|.wmv|.m2v|.mov|.flv|.mp4|.mkv|.m4v|.webm"); }
        }

        public static string FileExtensions_Flash
        {
            get { return Instance.GetConfigSecure("FileExtensions Flash", ".swf|.swf3"); }
        }

        public static string FileExtensions_Picture
        {
            get { return Instance.GetConfigSecure("FileExtensions Picture", ".jpg|.jpeg|.gif|.bmp|.tiff|.tif|.png"); }
        }

        public static string FileExtensions_Powerpoint
        {
            get { return Instance.GetConfigSecure("FileExtensions Powerpoint", ".ppt|.pps|.pot|.pptx"); }
        }

        public static string FileExtensions_PDF
        {
            get { return Instance.GetConfigSecure("FileExtensions PDF", ".pdf"); }
        }

        public static string FileExtensions_Shockwave
        {
            get { return Instance.GetConfigSecure("FileExtensions Shockwave", ".dcr"); }
        }

        public static string FileExtensions_Mp3
        {
            get { return Instance.GetConfigSecure("FileExtensions Mp3", ".mp3"); }
        }

        public static string FileExtensions_Zip
        {
            get { return Instance.GetConfigSecure("FileExtensions Zip", ".zip"); }
        }

        public static string FileExtensions_Html
        {
            get { return Instance.GetConfigSecure("FileExtensions Html", ".html|.htm"); }
        }

        public static string FileExtensions_AndroidPackage
        {
            get { return Instance.GetConfigSecure("FileExtensions Android Package", ".apk"); }
        }

        public static string FileExtensions_EPaper
        {
            get { return Instance.GetConfigSecure("FileExtensions EPaper", ".zbd|.epaper"); }
        }

        public static string FileExtensions_ASC
        {
            get { return Instance.GetConfigSecure("FileExtensions ASC", ".asc"); }
        }

        public static string FileExtensions_Skin
        {
            // Both ".skin" and ".Skin" are listed, so callers may compare extensions
            // case-sensitively.
            get { return Instance.GetConfigSecure("FileExtensions Skin", ".skin|.Skin"); }
        }

        public static string FileExtensions_Qml
        {
            get { return Instance.GetConfigSecure("FileExtensions Qml", ".qml"); }
        }

        public static string DataWarehouseReportsPath
        {
            // The default is null rather than empty, so callers have to handle a missing value.
            get { return Instance.GetConfigSecure("DataWarehouseReportsPath", null); }
        }

        public static string DataWarehouseReportsSubFolder
        {
            get { return Instance.GetConfigSecure("DataWarehouseReportsSubFolder", null); }
        }

        public static int TimeToWaitPerMbInSeconds
        {
            get { return Instance.GetConfigSecure("TimeToWaitPerMbInSeconds", 15); }
        }

        public static int MinTimeToWaitPerItemInMinutes
        {
            // The default is 2 * 60 = 120 minutes.
            get { return Instance.GetConfigSecure("MinTimeToWaitPerItemInMinutes", 2 * 60); }
        }

        public static int ServiceStatusHearbeatIntervalSeconds
        {
            get { return Instance.GetConfigSecure("ServiceStatusHearbeatIntervalSeconds", 20); }
        }

        public static double ServiceStatusHearbeatTimeoutFactor
        {
            get
            {
                // The factor is stored as text and parsed with the invariant culture, so "1.5"
                // means one and a half on any system locale. Text that does not parse as a number
                // throws FormatException.
                return Convert.ToDouble(Instance.GetConfigSecure("ServiceStatusHearbeatTimeoutFactor", "1.5"),
                    CultureInfo.InvariantCulture);
            }
        }

        public static int DistributeCleanupByXDays
        {
            get { return Instance.GetConfigSecure("DistributeCleanupByXDays", 30); }
        }

        public static int CleanupDurationHours
        {
            get { return Instance.GetConfigSecure("CleanupDurationHours", 24); }
        }

        public static string CumulusCredentialsFile
        {
            get
            {
                // When MainWebRootPath is empty (its default), Path.Combine drops it and the
                // default becomes the relative path
                // gv2\webservices\Customer\Cumulus\cumulus_credentials.config.
                return Instance.GetConfigSecure(
                    "CumulusCredentialsFile",
                    Path.Combine(
                        MainWebRootPath, "gv2", "webservices", "Customer", "Cumulus", "cumulus_credentials.config"));
            }
        }

        public static string CumulusWebclientHtmlPath
        {
            get
            {
                // Like CumulusCredentialsFile, this default is relative when MainWebRootPath is
                // empty.
                return Instance.GetConfigSecure(
                    "CumulusWebclientHtmlPath",
                    Path.Combine(
                        MainWebRootPath, "gv2", "webservices", "Customer", "Cumulus", "Browser", "cumulus.html"));
            }
        }

        public static int AdHocUserId
        {
            get { return Instance.GetConfigSecure("AdHocUserId", 0); }
        }

        public static long MaxFreeSpaceInBytes
        {
            get
            {
                // The default int.MaxValue is 2,147,483,647 bytes, about 2 GiB, returned as long.
                return Instance.GetConfigSecure("MaxFreeSpaceInBytes", int.MaxValue);
            }
        }

        public static string ExportDirectoryFullPath
        {
            get
            {
                // With the defaults this gives C:\GVServer2\data\export\Converted.
                return Instance.GetConfigSecure("ExportDirectoryFullPath", Path.Combine(MainServerPath_Data, ExportSubDir, "Converted"));
            }
        }

        public static string ExportDirectoryUrl
        {
            get
            {
                // Path.Combine inserts backslashes on Windows, so they are replaced afterwards.
                // For example, "/gv2/data", "export" and "Converted" become
                // "/gv2/data/export/Converted".
                return Instance.GetConfigSecure("ExportDirectoryUrl", Path.Combine(MainServerURL_Data, ExportSubDir, "Converted").Replace("\\", "/"));
            }
        }

        public static bool FourEyesPrincipleEnabled
        {
            get
            {
                return Instance.GetConfigSecure("FourEyesPrincipleEnabled", false);
            }
        }

        public static bool UploadUseWhiteList
        {
            get
            {
                return Instance.GetConfigSecure("UploadUseWhiteList", false);
            }
        }

        public static IEnumerable<string> UploadExtensionBlackList
        {
            get
            {
                // The value may be separated by ";", "," or "|". Empty entries are not removed, so
                // the trailing ";" in the default leaves an empty string as the last element. Case
                // is kept, so ".PS1" and ".ps1" are different entries.
                return Instance.GetConfigSecure("UploadExtensionBlackList",
                    ".exe;.vb;.vbs;.vbe;.ps1;.asp;.aspx;.asmx;.asax;.ashx;.config;.bat;.msi;.com;.msc;.hta;.jar;.PS1;.PS1XML;.PS2;.PS2XML;.PSC1;.PSC2;.MSH;.MSH1;.MSH2;.MSHXML;.MSH1XML;.MSH2XML;.reg;.inf;.scf;.lnk;.sh;.php;.py;.pyc;.rb;.html;.htm;").Split(new[] { ';', ',', '|' });
            }
        }

        public static IEnumerable<string> UploadExtensionWhiteList
        {
            get
            {
                // This uses the same separators as the blacklist, with no empty-entry removal and
                // no case folding. Which list applies depends on UploadUseWhiteList.
                return Instance.GetConfigSecure("UploadExtensionWhiteList",
                    ".jpg;.jpeg;.gif;.bmp;.png;.xml;.zip;.json;.swf;.swf3;.mpg;.aac;.mp3;.mp4;.mpeg;.tv;.wav;.mkv;.m4v;.avi;.apk;.ppt;.pptx;.pdf;.flv;.stream;.dummy;.lic;.m4a;.m2v;.eot;.ttf;.svg;.woff;.woff2;.otf;.spot;.h264"
                        ).Split(new[] { ';', ',', '|' });
            }
        }

        public static int ClientVerificationValidForXMinutes
        {
            get
            {
                return Instance.GetConfigSecure("ClientVerificationValidForXMinutes", 0);
            }
        }

        public static string TranslationFilesDirectory
        {
            get { return Instance.GetConfigSecure("TranslationFilesDirectory", Path.Combine(MainServerPath, "Translations")); }
        }

        public static double ExtendUserValidityInDays
        {
            get { return Instance.GetConfigSecure("ExtendUserValidityInDays", 90); }
        }

        public static string ToolsSubDir
        {
            get { return Instance.GetConfigSecure("ToolsSubDir", "Tools"); }
        }

        public static string PlayerXmlFullPath
        {
            get { return Instance.GetConfigSecure("PlayerXmlFullPath", string.Empty); }
        }

        public static string SwfClipInterfaceFullPath
        {
            get { return Instance.GetConfigSecure("SWFClip_InterfaceFullPath", string.Empty); }
        }

        public static bool Flash_Enabled
        {
            get {
                return Instance.GetConfigSecure("Flash_Enabled", true);
            }
        }

        public static bool FlashThumbnails_Enabled
        {
            // Both settings must be true. When Flash_Enabled is false, the FlashThumbnails_Enabled
            // key is not read.
            get { return Flash_Enabled && Instance.GetConfigSecure("FlashThumbnails_Enabled", true); }
        }

        /// <summary>
        /// Command-line arguments for ffmpeg, that are used to copy a video file without its audio stream.
        /// %InFile% and %OutFile% are the placeholders for usage
        /// </summary>
        public static string FfmpegCopyWithoutAudioStreamArguments
        {
            get { return Instance.GetConfigSecure("FfmpegCopyWithoutAudioStreamArguments",
                @"-y -i %InFile% -vcodec copy -an %OutFile%"); }
        }
        #endregion

        #region Customer-related utility methods
        /// <summary>
        /// Path to the data directory for the supplied customer.
        /// </summary>
        public static string ActPath_CustomerData(int aCustomerID)
        {
            // The customer ID becomes a folder name directly under the data path: customer 7 gives
            // C:\GVServer2\data\7 with the defaults.
            return Path.Combine(MainServerPath_Data, aCustomerID.ToString());
        }
        
        /// <summary>
        /// URL to the data directory for the supplied customer.
        /// </summary>
        public static string ActURL_CustomerData(int aCustomerID)
        {
            // Path.Combine adds a backslash on Windows, which is then turned into "/": customer 7
            // gives "/gv2/data/7".
            return Path.Combine(MainServerURL_Data, aCustomerID.ToString()).Replace("\\", "/");
        }

        /// <summary>
        /// Path to the offline directory for the supplied customer.
        /// </summary>
        public static string ActPath_Offline(int aCustomerID)
        {
            // This adds the offline folder to the customer path, for example
            // C:\GVServer2\data\7\offline.
            return Path.Combine(ActPath_CustomerData(aCustomerID), OfflineSubDir);
        }

        /// <summary>
        /// URL to the offline directory for the supplied customer.
        /// </summary>
        public static string ActURL_Offline(int aCustomerID)
        {
            // This adds the offline folder to the customer URL and normalizes backslashes again,
            // for example "/gv2/data/7/offline".
            return Path.Combine(ActURL_CustomerData(aCustomerID), OfflineSubDir).Replace("\\", "/");
        }

        /// <summary>
        /// Path to the offline directory for the supplied customer and box.
        /// </summary>
        public static string ActPath_BoxOffline(int aCustomerID, int aBoxID)
        {
            // This adds the box ID under the offline folder: customer 7, box 3 gives
            // C:\GVServer2\data\7\offline\3.
            return Path.Combine(ActPath_Offline(aCustomerID), aBoxID.ToString());
        }

        /// <summary>
        /// URL to the offline directory for the supplied customer and box.
        /// </summary>
        public static string ActURL_BoxOffline(int aCustomerID, int aBoxID)
        {
            // Customer 7, box 3 gives "/gv2/data/7/offline/3", with any backslashes from
            // Path.Combine replaced.
            return Path.Combine(ActURL_Offline(aCustomerID), aBoxID.ToString()).Replace("\\", "/");
           }

        public static int LicenceCheckLockTimeout => Instance.GetConfigSecure("LicenceCheckLockTimeout", 15000);

        /// <summary>
        /// If set to true, every successful login attempt is written in the login log file,
        /// if set to false, no successful login attempts are logged at all.
        /// </summary>
        public static bool LogSuccessfulLogins => Instance.GetConfigSecure("LogSuccessfulLogins", true);

        /// <summary>
        /// List of amounts of seconds that the login operation is allowed to take, corresponds to the amounts of failed login attempts.
        /// Login operation will wait the corresponding amount of seconds until the n-th failed login
        /// when it reaches the nth numeric amount of failed login attempts it will wait the last amount of seconds (so one example is:
        /// no waiting for the first 9 failed attempts, then waiting times 10, 30, 60, 120 and last for 300 seconds for all 10th to nth failed login attempts).
        /// </summary>
        public static List<int> LoginBanPeriodsSeconds
        {
            get
            {
                // Once a list has been parsed, later changes to the LoginBanPeriodsSeconds setting
                // are not seen for the rest of the process.
                if (loginBanPeriodsSecondsList != null)
                {
                    return loginBanPeriodsSecondsList;
                }

                var str = Instance.GetConfigSecure(
                    "LoginBanPeriodsSeconds", "0,0,0,0,0,0,0,0,0,10,30,60,120,300");

                // Entries may be separated by "," or ";", empty entries are skipped and spaces are
                // trimmed, so "0, 10;;30" gives [0, 10, 30]. A non-numeric entry makes
                // Convert.ToInt32 throw, the field stays null, and the next read parses again.
                loginBanPeriodsSecondsList = str
                    .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => Convert.ToInt32(x.Trim())).ToList();

                return loginBanPeriodsSecondsList;
            }
        }

        /// <summary>
        /// Controls wether downloading content of dcs with active operation times is allowed by the webservices.
        /// If set to true, dcs with active operation times will not be able to download their content outside of their operation times.
        /// If set to false, dcs with active operation times will be able to download their content outside of their operation times.
        /// </summary>
        public static bool EnableContentDownloadDuringOperationTimesRestriction => Instance.GetConfigSecure("EnableContentDownloadDuringOperationTimesRestriction", false);

        /// <summary>
        /// The time period starting from the first failed login attempt in which failed login attempts count towards the waiting time.
        /// If login ban is enabled it is the period for which the failed logins will be account towards the ban count.
        /// If login ban is enabled it is also the time after which a ban is automatically lifted.
        /// A value of 0 corresponds to disabling this feature. In this case a login ban will only be lifted once a successful login is performed from the machine that is banned.
        /// </summary>
        public static int LoginBanAutoResetDurationMinutes => Instance.GetConfigSecure("LoginBanAutoResetDurationMinutes", 30);

        #endregion

    }
}
