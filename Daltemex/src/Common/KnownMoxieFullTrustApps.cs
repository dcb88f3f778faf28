/*
 * Maps the suite's applications and services to GUID strings and to an enum of application kinds,
 * and checks whether an installer package carries the expected code-signing certificate.
 * GetApplicationTypeFromGuid turns a GUID into an enum value, and the IsMoxieApplications and
 * IsMoxieService overloads that take a Guid build on it, so a caller can classify a GUID in one
 * call. The list methods read the enum's names at run time, so adding, renaming or aliasing a
 * member changes their output. Conversion between the enum and text goes through the TypeConverter
 * attached to the enum. The signature check reads the file's Authenticode certificate, tests its
 * subject and then builds its chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Infralution.Localization.Wpf;

namespace Daltemex.Common
{
	public static class KnownMoxieFullTrustApps
	{
		/// <summary>
		/// GUIDs are kept as text, and lookups compare them ordinally while ignoring case, so the
		/// mix of upper- and lower-case letters across these constants needs no normalising.
		/// </summary>
		public const string DataManagerModuleGuid = "F54C4DA7-818B-45d1-A8A9-565DC13F3CB2";
		public const string DataServerServiceGuid = "0DEB67C2-7D5C-4d4a-BBB4-125E4D0371DE";
		public const string LayoutDesignerModuleGuid = "5F7A6D56-BAB7-47b1-976F-F13B53446274";
		public const string LogViewerModuleGuid = "C2D7CB55-25F7-4da3-93E6-465379C4527B";
		public const string MapBuilderModuleGuid = "58FAE26A-AA63-49f0-ADBC-1CD2EA130AED";
		public const string PlayerApplicationGuid = "91ACE87D-FD67-437b-A409-54E58FDEC39E";
		/// <summary>
		/// Same value as PlayerApplicationGuid; the lookup tests only PlayerApplicationGuid, so a
		/// GUID matching either one yields PlayerApplication.
		/// </summary>
		public const string PlayerGuid = "91ACE87D-FD67-437b-A409-54E58FDEC39E";
		public const string PlayerManagerModuleGuid = "61E8E260-63E4-42ef-84B7-EAA46F9CE710";
		public const string PlaylistBuilderModuleGuid = "EE92826D-FA89-4b3d-A4E0-49657507CD52";
		public const string ProxyServiceGuid = "352BC2E5-06A5-4118-9D78-033796E30A5D";
		public const string ScheduleBuilderModuleGuid = "CA9D8D78-D7D7-44AE-91F1-E5152A07F00E";
		public const string ScriptEditorModuleGuid = "B703F490-0535-4ca8-A1CA-BBCF58A4AB29";
		public const string ScriptEngineServiceGuid = "FAA6B876-50F1-40ec-9D90-C070E0BD5923";
		/// <summary>
		/// Same value as ScriptEngineServiceGuid; a matching GUID maps to ScriptEngineService and
		/// never to ScriptEngine.
		/// </summary>
		public const string ScriptEngineGuid = "FAA6B876-50F1-40ec-9D90-C070E0BD5923";
		public const string ScriptManagerModuleGuid = "9DB097C3-61EA-4AB3-98AF-F1B0FC208AF3";
		public const string StudioApplicationGuid = "6cfcba83-416e-4ab8-99a3-12b19b8d7a4c";
		public const string SyncManagerModuleGuid = "6e507545-6a5a-4ec9-8fab-0a93a888ed7f";
		public const string SyncServiceGuid = "F0C39229-4DD5-4364-B0F7-A6AB6609C538";
		/// <summary>
		/// Same value as SyncServiceGuid, so a matching GUID maps to SyncService.
		/// </summary>
		public const string SyncManagerServiceGuid = "F0C39229-4DD5-4364-B0F7-A6AB6609C538";
		public const string SystemManagerModuleGuid = "9040EA8E-EB97-4679-9DBA-7B384AE7ACC1";
		public const string LoggingServerGuid = "80C2B798-02EF-4CCF-93D2-BF18042F669D";
		/// <summary>
		/// No branch of GetApplicationTypeFromGuid tests this value, so this GUID maps to Unknown.
		/// </summary>
		public const string ClientLoggingAgent = "EF91504F-A635-4CC9-8AD2-FB86022BE2EE";
		public const string DataConverterGuid = "780E4C76-FAE5-43C7-9448-2F018A927B60";		
		/// <summary>
		/// A static field rather than a constant: the lookup reads its value at call time, so
		/// assigning to it changes which GUID maps to PermissionManagerModule.
		/// </summary>
		public static string PermissionManagerModuleGuid = "ADF9E89E-D802-4b6e-ADE1-4931D432DB15";

		/// <summary>
		/// Makes TypeDescriptor.GetConverter return LocalizedConverter for this enum, and both
		/// string-conversion helpers below depend on that.
		/// </summary>
		[TypeConverter(typeof(LocalizedConverter))]
		public enum KnownMoxieApp
		{
			/// <summary>
			/// Members without an initializer count up from zero in declaration order (Agent 0,
			/// PlayerApplication 7, LogServerService 19, Unknown 21), so inserting one shifts every
			/// later value, including the block anchored at PlayerDisplayMode + 1; new kinds
			/// appended after ScriptTaskManager leave existing numbers unchanged.
			/// </summary>
			Agent,
			DataManagerModule,
			DataServerService,
			LayoutDesignerModule,
			LogViewerModule,
			MapBuilderModule,
			PermissionManagerModule,
			PlayerApplication,
			PlayerManagerModule,
			PlaylistBuilderModule,
			ProxyService,
			ScheduleBuilderModule,
			ScriptEditorModule,
			ScriptEngineService,
			ScriptManagerModule,
			StudioApplication,
			SyncManagerModule,
			SyncService,
			SystemManagerModule,
			LogServerService,
            DataConverter,
            Unknown,
            // Two kinds that 077's icon helper names and that have no other name here.
            DataManagerQuickEdit,
            PlayerDisplayMode,
            // 010's names: the player, the Studio, the data server and the log server under the names of another
            // version (the same kinds), and kinds no application of this suite registers as.
            SignClient = PlayerApplication,
            Player = PlayerApplication,
            Moxie50PlayerModule = PlayerApplication,
            MoxieStudio = StudioApplication,
            MoxieDataservers = DataServerService,
            LogServer = LogServerService,
            /// <summary>
            /// Continues numbering after PlayerDisplayMode (23): MoxieRemote is 24, the following
            /// names run up to Station at 31, and KnownMoxieApp_PlayerStation shares 31 with
            /// Station.
            /// </summary>
            MoxieRemote = PlayerDisplayMode + 1,
            MoxieFileCache,
            MoxiePlayerID,
            Moxie50Server,
            DataPipe,
            HyperTextMarkupLanguage,
            RestreamingClient,
            Station,
            KnownMoxieApp_PlayerStation = Station,
            // The kinds of the script manager's (055) rows: a script engine and a player's script task manager (their own
            // values, so the names the other kinds show stay theirs).
            ScriptEngine,
            ScriptTaskManager
		}

		#region move KnownMoxieApp

		/// <summary>
		/// Returns false for a missing file, for an unsigned file, or for a signer that fails the
		/// subject or chain test.
		/// </summary>
		public static bool IsSignedMoxieInstallMSI(string localFilePath)
		{
            return isSigned(localFilePath);
		}

		private static bool isSigned(string filename)
		{
			if (System.IO.File.Exists(filename))
			{
				// The file is examined up to five times, one second apart, for as long as a
				// certificate loads but fails the subject or chain test; every failed attempt
				// sleeps, including the last, so rejecting a signed file takes about five seconds.
				int retryTime = 1000; //ms
				int iteration = 5;
				int i = 0;
				while (i < iteration)
				{
					System.Security.Cryptography.X509Certificates.X509Certificate certificate = null;
					try
					{
						// Reads the signer certificate embedded in the file; a file without a
						// signature throws CryptographicException, which ends the check at once
						// without a retry.
						certificate = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromSignedFile(filename);
					}
					catch (System.Security.Cryptography.CryptographicException)
					{
						// unsigned encounters this error
						return false;
					}

					// Upper-casing makes the test case-insensitive; each Contains is a substring
					// test, so all three fields must appear, but their order and any other fields
					// in the subject do not matter.
					string subject = certificate.Subject.ToUpper();
					if (subject.Contains("CN=DALTEMEX CORPORATION") && subject.Contains("OU=DEVELOPMENT") && subject.Contains("O=DALTEMEX CORPORATION") && isTrustedChain(certificate))
					{
                        return true;
					}
					i++;
					System.Threading.Thread.Sleep(retryTime);
				}
			}
			return false;
		}

		private static bool isTrustedChain(System.Security.Cryptography.X509Certificates.X509Certificate certificate)
		{
			// X509Chain.Build takes an X509Certificate2, so the certificate is wrapped first;
			// Build returns false rather than throwing when no chain to a trusted root is found.
			var cert2 = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate);
			var chain = new System.Security.Cryptography.X509Certificates.X509Chain();
			// The package's signer must chain to a trusted root. Revocation lists are not fetched (the
			// machine may be offline) and an expired signer still counts, as a timestamped package stays valid.
			chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
			chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreNotTimeValid;
			return chain.Build(cert2);
		}

        /// <summary>
        /// Compares guidStr with each GUID constant in turn, ordinally and ignoring case, and
        /// returns the kind of the first match; forms with braces or without hyphens do not match.
        /// Agent and the alias-only kinds are never returned from here, and a null or unmatched
        /// string gives Unknown.
        /// </summary>
        public static KnownMoxieApp GetApplicationTypeFromGuid(string guidStr)
        {
            if (string.Compare(KnownMoxieFullTrustApps.DataManagerModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.DataManagerModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.DataServerServiceGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.DataServerService;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.LayoutDesignerModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.LayoutDesignerModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.LogViewerModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.LogViewerModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.MapBuilderModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.MapBuilderModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.PermissionManagerModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.PermissionManagerModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.PlayerApplicationGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.PlayerApplication;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.PlayerManagerModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.PlayerManagerModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.PlaylistBuilderModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.PlaylistBuilderModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.ProxyServiceGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.ProxyService;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.ScheduleBuilderModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.ScheduleBuilderModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.ScriptEditorModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.ScriptEditorModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.ScriptEngineServiceGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.ScriptEngineService;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.ScriptManagerModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.ScriptManagerModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.StudioApplicationGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.StudioApplication;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.SyncServiceGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.SyncService;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.SyncManagerModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.SyncManagerModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.SystemManagerModuleGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.SystemManagerModule;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.LoggingServerGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The only pair whose constant and enum member have different names.
                return KnownMoxieApp.LogServerService;
            }
            else if (string.Compare(KnownMoxieFullTrustApps.DataConverterGuid, guidStr, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return KnownMoxieApp.DataConverter;
            }
            return KnownMoxieApp.Unknown;
        }

        public static KnownMoxieApp GetApplicationTypeFromGuid(Guid guid)
        {
            // Guid.ToString() gives the hyphenated lower-case form, for example
            // f54c4da7-818b-45d1-a8a9-565dc13f3cb2, which still matches DataManagerModuleGuid
            // because the comparison ignores case.
            return GetApplicationTypeFromGuid(guid.ToString());
        }

        public static string GetApplicationTypesList()
        {
            // Enum.GetNames returns every declared name, aliases included, in ascending order of
            // value.
            var list = Enum.GetNames(typeof(KnownMoxieApp));
            StringBuilder appTypes = new StringBuilder();
            foreach(var app in list)
            {
                // Ordinal, case-sensitive substring test; with the current members it keeps seven
                // names, in this order: DataServerService, PlayerApplication, ProxyService,
                // ScriptEngineService, StudioApplication, SyncService, LogServerService.
                if (app.Contains(@"Service") || app.Contains(@"Application"))
                {
                    appTypes.Append(app);
                    appTypes.Append(",");
                }
            }
            // Drops the comma after the last name; this needs at least one name to have been
            // appended, which the current members provide.
            appTypes.Remove(appTypes.Length - 1, 1);
            return appTypes.ToString();
        }

        public static string GetCurrentApplicationTypesList()
        {
            var list = Enum.GetNames(typeof(KnownMoxieApp));
            StringBuilder appTypes = new StringBuilder();
            foreach (var app in list)
            {
                // Same filter as GetApplicationTypesList except that ProxyService is left out,
                // which gives six names.
                if (string.Compare(app, "ProxyService", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    if (app.Contains(@"Service") || app.Contains(@"Application"))
                    {
                        appTypes.Append(app);
                        appTypes.Append(",");
                    }
                }
            }
            appTypes.Remove(appTypes.Length - 1, 1);
            return appTypes.ToString();
        }

        public static string GetAllKnownTypesList()
        {
            // No filter is applied, so aliases appear next to their targets: 41 names for 34
            // distinct values.
            var list = Enum.GetNames(typeof(KnownMoxieApp));
            StringBuilder appTypes = new StringBuilder();
            foreach (string app in list)
            {
                appTypes.Append(app);
                appTypes.Append(",");
            }
            appTypes.Remove(appTypes.Length - 1, 1);
            return appTypes.ToString();
        }

        /// <summary>
        /// The type parameter is itself named KnownMoxieApp and hides the nested enum, so inside
        /// this method the name stands for whatever struct the caller supplies, and the converter
        /// is the one for that type.
        /// </summary>
        public static KnownMoxieApp GetKnownMoxieAppEnumFromString<KnownMoxieApp>(string value, KnownMoxieApp defaultValue) where KnownMoxieApp : struct
        {
            var converter = TypeDescriptor.GetConverter(typeof(KnownMoxieApp));

            // Null or empty text returns defaultValue without calling the converter.
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            
            // Any failure, whether the converter rejects the text or its result cannot be cast to
            // the requested type, returns defaultValue instead of throwing.
            try
            {
                var convertedObject = converter.ConvertFromString(value);
                return (KnownMoxieApp)convertedObject;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static string GetMoxieKnowAppString(KnownMoxieApp value)
        {
            // Here KnownMoxieApp is the nested enum, so the converter is LocalizedConverter.
            var converter = TypeDescriptor.GetConverter(typeof(KnownMoxieApp));
            try
            {
                string resolvedValue = converter.ConvertToString(value);
                if (!String.IsNullOrEmpty(resolvedValue))
                {
                    return resolvedValue;
                }
            }
            catch (Exception)
            {
            }
            // After an exception or an empty result, the method returns the enum name "Unknown"
            // itself, not text from the converter.
            return KnownMoxieApp.Unknown.ToString();
        }

        public static bool IsMoxieApplications(KnownMoxieApp appType)
        {
            // Only the two application kinds count; their aliases SignClient, Player,
            // Moxie50PlayerModule and MoxieStudio share those values and so also return true.
            switch (appType)
            {
                case KnownMoxieApp.PlayerApplication:
                case KnownMoxieApp.StudioApplication:
                    return true;
                default:
                    break;
            }
            return false;
        }

        public static bool IsMoxieApplications(Guid appGuid)
        {
            // A GUID that matches no constant maps to Unknown and so returns false.
            return IsMoxieApplications(GetApplicationTypeFromGuid(appGuid));
        }

        public static bool IsMoxieService(KnownMoxieApp appType)
        {
            // Six kinds count; the aliases MoxieDataservers and LogServer also return true through
            // their shared values.
            switch (appType)
            {
                case KnownMoxieApp.Agent:
                case KnownMoxieApp.DataServerService:
                case KnownMoxieApp.ProxyService:
                case KnownMoxieApp.ScriptEngineService:
                case KnownMoxieApp.SyncService:
                case KnownMoxieApp.LogServerService:
                    return true;
                default:
                    break;
            }
            return false;
        }

        public static bool IsMoxieService(Guid appGuid)
        {
            // Agent has no GUID constant, so through this overload only five of the six service
            // kinds can return true.
            return IsMoxieService(GetApplicationTypeFromGuid(appGuid));
        }
        #endregion

        public class LocalizedConverter : ResourceEnumConverter
        {
            /// <summary>
            /// The enum type arrives through the TypeConverter attribute, and the base class
            /// receives the project's resource manager to look up the text for each value.
            /// </summary>
            public LocalizedConverter(System.Type type)
                : base(type, Daltemex.Common.Properties.Resources.ResourceManager)
            { }
        }
	}
}
