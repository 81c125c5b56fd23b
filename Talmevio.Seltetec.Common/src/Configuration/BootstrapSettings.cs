/*
 * Holds one process-wide connection string, lets callers override it in memory, and can write it
 * back into the executable's config file. The value comes lazily from the appSettings
 * "ConnectionString" key. Callers reach it through the lazily created Instance. The
 * ConnectionString getter goes back to configuration only while the cached value is null or empty,
 * so an override from SetConnectionString stays until it is cleared. WriteSettingsToConfiguration
 * edits the config file as XML and then refreshes the appSettings section, so later
 * ConfigurationManager reads see the new value.
 */
using System;
using System.IO;
using System.Configuration;
using System.Xml;

namespace Talmevio.Seltetec.Common.Configuration
{
    public class BootstrapSettings
    {
        #region Singleton

        /// <summary>
        /// The constructor is private, so Instance is the only way to get an object.
        /// </summary>
        private BootstrapSettings() { }

        private static object syncRoot = new object();

        private static BootstrapSettings instance;
        public static BootstrapSettings Instance
        {
            get
            {
                // The outer null check skips the lock once the instance exists. The inner check
                // stops two threads that both saw null from each creating an instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new BootstrapSettings();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion

        private string connectionString = string.Empty;
        private readonly object lockObject = new object();

        public string ConnectionString
        {
            get
            {
                // An empty cached value counts as not loaded. An empty setting in configuration
                // therefore sends every read back to configuration, and a missing key makes every
                // read throw ApplicationException.
                if (string.IsNullOrEmpty(this.connectionString))
                    this.LoadSettingsFromConfiguration();

                return this.connectionString;
            }
            private set
            {
                // The setter writes only while nothing is cached, so it cannot replace a
                // connection string that is already held.
                if (string.IsNullOrEmpty(this.connectionString))
                {
                    lock (this.lockObject)
                    {
                        this.connectionString = value;
                    }
                }
            }
        }

        public int PalPort { get; private set; }
        public string PalAddress { get; private set; }

        private void LoadSettingsFromConfiguration()
        {
            // This throws only when the key is absent. A key that is present but empty passes and
            // leaves the cache empty.
            if (System.Configuration.ConfigurationManager.AppSettings["ConnectionString"] == null)
                throw new ApplicationException("Unable to find the ConnectionString setting in the appSettings section of the config file");

            if (string.IsNullOrEmpty(this.connectionString))
            {
                lock (this.lockObject)
                {
                    this.connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
                }
            }
        }

        /// <summary>
        /// A null or empty argument drops the override and reloads from configuration, which throws
        /// when the key is missing. Any other value replaces the cache outright, even one loaded
        /// earlier.
        /// </summary>
        public void SetConnectionString(string connString)
        {
            if (string.IsNullOrEmpty(connString))
            {
                lock (this.lockObject)
                {
                    this.connectionString = string.Empty;
                    this.LoadSettingsFromConfiguration();
                }
                return;
            }

            lock (this.lockObject)
            {
                this.connectionString = connString;
            }
        }

        /// <summary>
        /// Writes the current settings to the config file
        /// </summary>
        /// <param name="makeWriteable">If the file is read-only then make it writeable and leave it writeable</param>
        public void WriteSettingsToConfiguration(bool makeWriteable)
        {
            string configFile;
            // Any failure while locating the file or changing its attributes is rethrown as
            // ApplicationException, with the original as the inner exception.
            try
            {
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                configFile = config.FilePath;

                // Make config writeable
                if (makeWriteable && File.Exists(configFile))
                {
                    // Only the ReadOnly bit is cleared and the other attributes are kept. The file
                    // stays writeable after this method returns.
                    File.SetAttributes(configFile, File.GetAttributes(configFile) & ~FileAttributes.ReadOnly);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Unable to open the configuration file for the application: " + ex.Message, ex);
            }

            if (string.IsNullOrEmpty(configFile))
            {
                throw new ApplicationException("Unable to locate the configuration file for the application");
            }

            XmlDocument doc = new XmlDocument();
            // The file is edited as plain XML, so only the one value attribute changes and the
            // rest of the file is written back as parsed.
            doc.Load(configFile);

            XmlNode node = doc.SelectSingleNode("//appSettings");

            if (node == null)
            {
                throw new Exception("Unable to locate the appSettings node in configuration file");
            }

            // The XPath starts with //, so it searches the whole document, not just the
            // appSettings node. The first add element with key ConnectionString anywhere in the
            // file is the one changed.
            XmlElement connectionStringElement = (XmlElement)node.SelectSingleNode(string.Format("//add[@key='{0}']", "ConnectionString"));
            if (connectionStringElement == null)
            {
                throw new Exception("Unable to locate ConnectionString element in configuration file");
            }

            // This reads the field, not the property, so nothing is loaded here. An empty cache
            // throws after the file has been read but before anything is saved.
            if (string.IsNullOrEmpty(this.connectionString))
            {
                throw new Exception("Unable to set the ConnectionString element in configuration file");
            }

            connectionStringElement.SetAttribute("value", this.connectionString);

            doc.Save(configFile);
            // After the refresh, the next AppSettings read goes back to the file, so a later
            // reload picks up the value just written.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
