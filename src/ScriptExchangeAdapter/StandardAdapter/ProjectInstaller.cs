/*
 * Installs the two Windows services under LocalSystem. On commit, it installs certificates and
 * records the encryption certificate's thumbprint in the adapter's configuration file. base.Commit
 * raises the Committed event, so the handler that imports a password-protected certificate from a
 * fixed directory runs first. After it, the public certificates from the install directory are
 * added and the configuration program is launched. The handler logs its failures to the event log
 * instead of throwing, while failures in the rest of Commit propagate to the installer.
 */
namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceProcess;
    using System.Xml;
    using Dorvafen.ScriptExchange.Common.Certificates;    

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private const string DORVAFEN_ADAPTER_SERVICE = "dorvaFen Standard Adapter Service";
        private const string SERVICES_REGISTRY_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\";
        private const StoreName STORE_NAME = StoreName.Root;

        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller2;

        public ProjectInstaller() {
            InitializeComponent();
            
            this.Committed += new InstallEventHandler(ProjectInstaller_Committed);
        }

        private void ProjectInstaller_Committed(object sender, InstallEventArgs e) {
            try {
                string certificateDir = @"C:\dorvafen\certificate";
                string certificatePassword = "";

                // GetFiles returns full paths, so Path.Combine below yields the file path
                // unchanged; the extension match is case-sensitive, so a name ending in .PFX is
                // skipped.
                var certificates = Directory.GetFiles(certificateDir).Where(s => s.EndsWith(".pfx") || s.EndsWith(".p12"));
                string passwordFile = Path.Combine(certificateDir, @"password.txt");
                
                if (File.Exists(passwordFile)) {
                    certificatePassword = File.ReadAllText(passwordFile);
                    if (certificates.Count() > 0) {
                        // When several files match, only the first in the order GetFiles returned
                        // is imported.
                        var certificate = CertificateManager.InstallWindowsCertificate(Path.Combine(certificateDir, certificates.First()), certificatePassword);
                        SaveConfigurationEncryptionThumbprint(certificate.Thumbprint);
                        // The password file is removed only after the certificate is installed and
                        // the thumbprint saved; an exception before this point leaves it in place.
                        File.Delete(Path.Combine(certificateDir, @"password.txt"));
                    } else {
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Encryption certificate file does not exist.", EventLogEntryType.Error);
                    }
                } else {
                    EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, "Password file does not exist.", EventLogEntryType.Error);
                }
            } catch (Exception ex) {
                EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, ex.Message, EventLogEntryType.Error);                
            }
        }

        public override void Commit(System.Collections.IDictionary savedState) {
            base.Commit(savedState);

            string targetDirectory = Context.Parameters["targetdir"];

            // These three go to the trusted root store. For a targetdir of C:\\App\\ the Replace
            // gives C:\App\ and the file name is appended directly, so targetdir must end with a
            // separator.
            CertificateManager.InstallWindowsCertificate(STORE_NAME, targetDirectory.Replace(@"\\", @"\") + @"Medicare.cer");
            CertificateManager.InstallWindowsCertificate(STORE_NAME, targetDirectory.Replace(@"\\", @"\") + @"Medicare root.cer");
            CertificateManager.InstallWindowsCertificate(STORE_NAME, targetDirectory.Replace(@"\\", @"\") + @"SolreniaTest.cer");

            CertificateManager.InstallWindowsCertificate(targetDirectory.Replace(@"\\", @"\") + @"Dorvafen Exchange test - Public.cer");

            // The raw targetDirectory is used here, without the backslash collapsing applied
            // above.
            Process.Start(string.Format("{0}dorvaFen configuration.exe", targetDirectory));
        }

        private void SaveConfigurationEncryptionThumbprint(string thumbprint) {
            // GetValue returns the supplied default string when the ImagePath value is absent, so
            // the sentinel comparison skips the update in that case.
            string filename = (string)Microsoft.Win32.Registry.GetValue(string.Format("{0}{1}", SERVICES_REGISTRY_KEY, DORVAFEN_ADAPTER_SERVICE), "ImagePath", "Not found");
            if (filename != "Not found") {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                // ImagePath may be quoted; stripping the quotes and appending .config turns
                // "C:\App\svc.exe" into C:\App\svc.exe.config. The null XmlResolver stops the
                // loader from fetching external resources.
                xml.Load(string.Format("{0}.config", filename.Replace("\"", string.Empty)));
                XmlNode node = xml.SelectSingleNode("//certificateInformation/certificates");
                // Only the first child of the certificates element is rewritten and marked
                // default; any other entries keep their values.
                XmlNode certificateNode = node.ChildNodes[0];
                certificateNode.Attributes["thumbprint"].Value = thumbprint;
                certificateNode.Attributes["isDefault"].Value = "true";
                xml.Save(string.Format("{0}.config", filename.Replace("\"", string.Empty)));
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            this.serviceInstaller2 = new System.ServiceProcess.ServiceInstaller();
            //
            // serviceProcessInstaller1
            //
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            //
            // serviceInstaller1
            //
            this.serviceInstaller1.Description = "Provides connectivity with the dorvaFen Gateway to perform service operations.";
            this.serviceInstaller1.DisplayName = "Dorvafen Standard Adapter Service";
            this.serviceInstaller1.ServiceName = "Dorvafen Standard Adapter Service";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            //
            // serviceInstaller2
            //
            this.serviceInstaller2.Description = "Stores outgoing dorvaFen messages locally to be later forwarded to the dorvaFen Gateway whe" +
                "n connection becomes available.";
            this.serviceInstaller2.DisplayName = "Dorvafen Standard Adapter Store & Forward Service";
            this.serviceInstaller2.ServiceName = "Dorvafen Standard Adapter Store & Forward Service";
            this.serviceInstaller2.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            //
            // ProjectInstaller
            //
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1,
            this.serviceInstaller2});
        }

        #endregion
    }
}
