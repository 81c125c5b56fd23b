/*
 * Reads client settings from appSettings or a named config section and falls back to a supplied
 * default. It keeps every answer in a process-wide cache. Each public getter names one setting and
 * its default, then goes through GetAppSetting or GetSectionSetting. A config file path reads that
 * file; a null or empty path reads the application's own configuration, or web.config through the
 * current HTTP context for section settings. The cache is not keyed by file, so the first lookup
 * of a name fixes its value for every later call.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Xml.Linq;

namespace Talmevio.Seltetec.Facade.Interface.Client
{
    public static class FacadeConfig
    {
        /// <summary>
        /// Keys are the appSettings name, or the section name joined to the attribute name ("Trace"
        /// + "Enabled" gives "TraceEnabled"). Defaults are stored too, so a miss is never retried.
        /// </summary>
        static ConcurrentDictionary<string, string> cache = new ConcurrentDictionary<string, string>();

        public static int GetMaxTraceMessages(string configFile)
        {
            // Zero, any negative value and the default "-1" all mean no limit. "-1" and "0" both
            // return int.MaxValue, "50" returns 50, and text that is not an integer also gives
            // int.MaxValue.
            if (int.TryParse(GetAppSetting(configFile, "MaxTraceMessages", "-1"), out int result))
            {
                return result <= 0 ? int.MaxValue : result;
            }
            else
            {
                return int.MaxValue;
            }
        }

        public static string GetStandardAuthBindingName(string configFile)
        {
            return GetAppSetting(configFile, "StandardAuthBinding", "ActiveBinding");
        }
        public static string GetStandardAuthEndpointName(string configFile)
        {
            return GetAppSetting(configFile, "StandardAuthEndpoint", "ActiveEndPoint");
        }
        public static string GetIntegratedAuthBindingName(string configFile)
        {
            return GetAppSetting(configFile, "IntegratedAuthBinding", "ActiveBindingIA");
        }
        public static string GetIntegratedAuthEndpointName(string configFile)
        {
            return GetAppSetting(configFile, "IntegratedAuthEndpoint", "ActiveEndPointIA");
        }
        public static string GetIntegratedAuthAddressExtension(string configFile)
        {
            return GetAppSetting(configFile, "IntegratedAuthAddressExtension", "IA");
        }
        public static string GetSystemWebTraceEnabled(string configFile)
        {
            return GetSectionSetting(configFile, "System.Web", "Trace", "Enabled", "False");
        }
        public static AuthenticationMode GetAuthenticationMode(string configFile)
        {
            //<authentication mode="Forms">
            if (!Enum.TryParse(GetSectionSetting(configFile, "System.Web", "Authentication", "mode", "Forms"), out AuthenticationMode mode))
            {
                // The value must match an AuthenticationMode member name exactly, since this
                // TryParse overload is case-sensitive; anything else becomes Forms.
                mode = AuthenticationMode.Forms;
            }

            return mode;
        }
        private static string GetAppSetting(string configFile, string settingName, string defaultValue)
        {
            // The check and the store are not one atomic step, so concurrent first calls may each
            // read the configuration, and the last store wins.
            if (!cache.TryGetValue(settingName, out string result))
            {
                result = defaultValue;

                if (string.IsNullOrEmpty(configFile))
                {
                    // An empty value counts as missing, so the default is kept.
                    if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[settingName]))
                    {
                        result = ConfigurationManager.AppSettings[settingName];
                    }
                }
                else
                {
                    ExeConfigurationFileMap map = new ExeConfigurationFileMap() { ExeConfigFilename = configFile };
                    Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                    if (config.AppSettings.Settings[settingName] != null && !string.IsNullOrEmpty(config.AppSettings.Settings[settingName].Value))
                    {
                        result = config.AppSettings.Settings[settingName].Value;
                    }
                }

                cache[settingName] = result;
            }

            return result;
        }
        public static string GetSectionSetting(string configFile, string groupName, string sectionName, string attributeName, string defaultValue)
        {
            if (!cache.TryGetValue(sectionName + attributeName, out string result))
            {
                result = defaultValue;

                XElement configRoot = null;
                if (string.IsNullOrEmpty(configFile))
                {
                    // With no config file and no current request, no file is read and the default
                    // is cached, even for later calls made inside a request.
                    if (HttpContext.Current != null)
                    {
                        configRoot = XElement.Load(HttpContext.Current.Server.MapPath("~/web.config"));
                    }
                }
                else
                {
                    ExeConfigurationFileMap map = new ExeConfigurationFileMap() { ExeConfigFilename = configFile };
                    Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                    configRoot = XElement.Load(config.FilePath);
                }

                if (configRoot != null)
                {
                    // Only direct children of the root are searched. Group, section and attribute
                    // names match case-insensitively, and the first match at each level is used.
                    var group = configRoot.Elements().FirstOrDefault(node => string.Compare(node.Name.ToString(), groupName, true) == 0);
                    if (group != null)
                    {
                        var section = group.Elements().FirstOrDefault(node => string.Compare(node.Name.ToString(), sectionName, true) == 0);
                        if (section != null)
                        {
                            var attribute = section.Attributes().FirstOrDefault(attr => string.Compare(attr.Name.ToString(), attributeName, true) == 0);
                            if (attribute != null)
                            {
                                result = attribute.Value;
                            }
                        }
                    }
                }

                cache[sectionName + attributeName] = result;
            }

            return result;
        }
    }
}
