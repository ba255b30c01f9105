using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;


namespace Resto.Front.Api.AlmeRex
{
    /// <summary>
    /// Process-wide parameters read from the application configuration file. The dictionaries stay
    /// null until LoadConfiguration has run.
    /// </summary>
    public static class MilaZaConfiguration
    {
        /// <summary>
        /// Set gethering configuration settings from configuration file
        /// <para>Remember to load configuration settings every time when main application is reloading the plugin.</para>
        /// </summary>
        public static void LoadConfiguration()
        {
            // If the section is missing or is not a Hashtable, the "as" yields null and Cast
            // throws. A null value in any entry makes ToString throw.
            QuantityTypeCompatibility   = (ConfigurationManager.GetSection("QuantityTypeCompatibility") as Hashtable)
                                        .Cast<DictionaryEntry>()
                                        .ToDictionary(n => n.Key.ToString(), n => n.Value.ToString());

            // This line replaces the whole dictionary rather than merging into it, so a reload
            // drops keys that were removed from the config.
            CashRegisterDriverParameters = (ConfigurationManager.GetSection("CashRegisterDriverParameters") as Hashtable)
                                        .Cast<DictionaryEntry>()
                                        .ToDictionary(n => n.Key.ToString(), n => n.Value.ToString());

            // This line is reached only if both sections loaded without throwing.
            PluginContext.Log.Info("Plugin configuration loaded");
        }

        /// <summary>
        /// QuantityType compatibility dictionary loaded from the "QuantityTypeCompatibility" configuration section.
        /// </summary>
        public static Dictionary<string, string> QuantityTypeCompatibility;

        /// <summary>
        /// All driver parameters from App.config are loaded into this dictionary.
        /// </summary>
        public static Dictionary<string, string> CashRegisterDriverParameters;
    }
}
