/*
 * Exposes the adapter's appSettings as typed static properties, plus the sender section and the
 * adapter's config file path. Each getter reads and parses the value on every access. A missing
 * key yields null, which bool.Parse and int.Parse reject with ArgumentNullException. A malformed
 * value throws FormatException. Callers therefore see configuration errors at the point of use,
 * not at startup.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;

namespace dorvaFen.Adapter.Common.Configuration
{
    /// <summary>
    /// Reads the adapter's settings; each appSettings key is the name of its property.
    /// </summary>
    public static class AdapterConfigLoader
    {
        public static bool ConnectionKeepAlive { get { return bool.Parse(Read("ConnectionKeepAlive")); } }
        public static bool StoreAndForwardEnabled { get { return bool.Parse(Read("StoreAndForwardEnabled")); } }
        public static bool MessageDebugEnabled { get { return bool.Parse(Read("MessageDebugEnabled")); } }
        public static string MessageDebugLocation { get { return Read("MessageDebugLocation"); } }
        public static string DorvafenGatewayBindingName { get { return Read("DorvafenGatewayBindingName"); } }
        public static string StoreAndForwardBindingName { get { return Read("StoreAndForwardBindingName"); } }
        public static int ConnectionTimerIntervalInSeconds { get { return int.Parse(Read("ConnectionTimerIntervalInSeconds")); } }
        public static int ConnectionPersistenceInMinutes { get { return int.Parse(Read("ConnectionPersistenceInMinutes")); } }
        public static int ConnectionKeepAliveIntervalInSeconds { get { return int.Parse(Read("ConnectionKeepAliveIntervalInSeconds")); } }
        /// <summary>
        /// double.Parse uses the current culture, so a value such as 1.5 can fail or change meaning
        /// where the decimal separator is a comma.
        /// </summary>
        public static double ConnectionResponseLimitInMSeconds { get { return double.Parse(Read("ConnectionResponseLimitInMSeconds")); } }

        /// <summary>
        /// The message types that are never stored, from a comma separated list.
        /// </summary>
        public static string[] StoreAndForwardMessageTypeExceptions
        {
            // A missing key becomes an empty string and so an empty array. For example, " A, B,,C
            // " gives ["A","B","C"]: empty pieces are dropped and the rest are trimmed.
            get { return (Read("StoreAndForwardMessageTypeExceptions") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray(); }
        }

        public static ServiceProviderInformation GetServiceProviderInformationSection()
        {
            // GetSection returns null when no serviceProviderInformation section is declared, and
            // the cast passes that null on.
            return (ServiceProviderInformation)ConfigurationManager.GetSection("serviceProviderInformation");
        }

        /// <summary>
        /// The adapter's own config file, whichever process loads this assembly.
        /// </summary>
        public static string GetConfigFileLocation()
        {
            // For an assembly at C:\app\Adapter.dll this returns C:\app\Adapter.dll.config, based
            // on the DLL's location rather than the host executable's.
            return Assembly.GetExecutingAssembly().Location + ".config";
        }

        /// <summary>
        /// The AppSettings indexer returns null for an absent key. The typed getters above pass it
        /// straight to their Parse calls.
        /// </summary>
        private static string Read(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
