/*
 * Windows service installer. After install commits, it looks in a fixed certificate folder for a
 * password file and a .pfx or .p12 file, installs the first such certificate into the Windows
 * store, and writes its thumbprint into the adapter configuration as the default certificate. The
 * password file is then deleted. Commit then launches the configuration tool from the install
 * directory. Any failure in the certificate step goes to the event log and does not fail the
 * install.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Xml;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;

namespace dorvaFen.Adapter.StandardAdapter
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        const string DORVAFEN_ADAPTER_SERVICE = "dorvaFen Standard Adapter Service";
        const string SERVICES_REGISTRY_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\";
        const StoreName STORE_NAME = StoreName.Root;
        
        public ProjectInstaller()
        {
            InitializeComponent();
            // The handler runs when the base Commit raises Committed, which is before the
            // configuration tool is launched.
            this.Committed += ProjectInstaller_Committed;
                
        }

        private void ProjectInstaller_Committed(object sender, InstallEventArgs e)
        {
            try
            {

                string defaultCertificateDirectory = "C:\\dorvafen\\certificate";
                string password = "";
                string passwordFile = Path.Combine(defaultCertificateDirectory, "password.txt");
                // Both the folder and the password file must exist; if either is missing, an error
                // is logged and no certificate is installed.
                if (Directory.Exists(defaultCertificateDirectory) && File.Exists(passwordFile))
                {
                    //Attempt to install certificate;
                    var certFilenames = Directory.GetFiles(defaultCertificateDirectory).Where(s => s.EndsWith(".pfx") || s.EndsWith(".p12"));

                    password = File.ReadAllText(passwordFile);

                    if (certFilenames.Count() > 0)
                    {
                        // GetFiles returns full paths, and Path.Combine returns the second
                        // argument when it is already rooted, so this resolves to the first
                        // matching file.
                        System.Security.Cryptography.X509Certificates.X509Certificate2 x509cert = CertificateHelper.InstallCertificateToWindowsStore(Path.Combine(defaultCertificateDirectory, certFilenames.First()), password);

                        SaveConfigurationEncryptionThumbprint(x509cert.Thumbprint);
                        // The password file is removed only after the certificate is installed and
                        // its thumbprint saved. A failure before that point leaves it in place.
                        File.Delete(Path.Combine(defaultCertificateDirectory, "password.txt"));
                    }
                    else
                    {
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Encryption certificate file does not exist.", EventLogEntryType.Error);
                    }
                }
                else
                {
                    EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Certificate folder and Password file do not exist.", EventLogEntryType.Error);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, ex.Message, EventLogEntryType.Error);
            }
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            string exeLocation = Context.Parameters["targetdir"];
            
            // The target directory is joined by plain concatenation, so it must end with a path
            // separator for the executable path to be correct.
            Process.Start(string.Format("{0}dorvaFen configuration.exe", exeLocation));
        }

        /// <summary>
        /// Writes the thumbprint into the first child under certificateInformation/certificates and
        /// marks that entry as default. Nothing happens if the configuration file does not exist.
        /// </summary>
        private void SaveConfigurationEncryptionThumbprint(string thumbprint)
        {
            string filePath = AdapterConfigLoader.GetConfigFileLocation();
            if (File.Exists(filePath))
            {
                XmlDocument configFile = new XmlDocument();
                // With no resolver, external references in the configuration file are not fetched
                // while it loads.
                configFile.XmlResolver = null;
                configFile.Load(filePath);
                var certNode = configFile.SelectSingleNode("//certificateInformation/certificates").ChildNodes[0];
                certNode.Attributes["thumbprint"].Value = thumbprint;
                certNode.Attributes["isDefault"].Value = "true";
                configFile.Save(filePath); 
            }
        }
    }
}
