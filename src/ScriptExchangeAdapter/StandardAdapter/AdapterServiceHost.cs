/*
 * Runs as a Windows service that hosts StandardAdapterService over WCF, secured with a service
 * certificate chosen at start. OnStart builds the host, and SetupInboundHost takes the certificate
 * from the Windows store or from a PKI store file, depending on the PKIStore.Enabled app setting.
 * Only then is the host opened. Both lookups use the thumbprint of the default service provider
 * from configuration, which is cached in a field after the first successful read; the PKI
 * certificate is cached the same way.
 */
namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter
{
    using System.ComponentModel;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.ServiceModel.Security;
    using System.ServiceProcess;
    using Dorvafen.ScriptExchange.DataContracts.ServiceProviderInformation;
    using Dorvafen.ScriptExchangeAdapter.PKIStore;
    using System.Configuration;

    internal class AdapterServiceHost : ServiceBase
    {
        private ServiceHost host;
        private X509Certificate2 pkiCertificate;
        private string certificateThumbprint;
        private System.ComponentModel.IContainer components;

        public AdapterServiceHost()
        {
            InitializeComponent();
            // AutoLog makes the service base write start and stop entries to the Application event
            // log.
            AutoLog = true;
        }

        protected override void OnStart(string[] args)
        {
            host = new ServiceHost(typeof(StandardAdapterService));
            // Credentials must be set before Open, because a WCF host applies its credentials when
            // it opens.
            SetupInboundHost(ref host);
            host.Open();
        }

        protected override void OnStop()
        {
            if (host != null && host.State != CommunicationState.Closed) { 
                host.Close(); 
            }
            // Dropping the reference lets a later OnStart build a fresh host rather than reuse a
            // closed one.
            host = null;
        }

        private X509Certificate2 GetWindowsCertificate()
        {
            X509Store store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            // validOnly is false, so expired or unchained certificates still match; any result
            // other than exactly one match yields null.
            X509Certificate2Collection collection = store.Certificates.Find(X509FindType.FindByThumbprint, CertificateThumbprint, false);
            if (collection.Count == 1)
            {
                return collection[0];
            }
            return null;
        }

        private X509Certificate2 GetPKICertificate()
        {
            // A null result is not cached, so a failed lookup is tried again on the next call.
            if (this.pkiCertificate == null)
            {
                using (PsiCertificateManager certificateManager = new PsiCertificateManager(PKIStoreLocation, PKIStorePassword))
                {
                    this.pkiCertificate = certificateManager.FindPsiCertificateByThumbprint(CertificateThumbprint);
                }
            }

            return this.pkiCertificate;
        }
        
        private bool IsPKIStoreEnabled
        {
            get
            {
                bool isPkiStoreEnabled;
                // A missing or unparsable setting leaves the flag false, so the Windows store is
                // the default; TryParse accepts any casing of true.
                bool.TryParse(ConfigurationManager.AppSettings["PKIStore.Enabled"], out isPkiStoreEnabled);
                return isPkiStoreEnabled;
            }
        }

        private string PKIStoreLocation
        {
            get
            {
                return ConfigurationManager.AppSettings["PKIStore.Location"];
            }
        }
        
        private string PKIStorePassword
        {
            get
            {
                return ConfigurationManager.AppSettings["PKIStore.Password"];
            }
        }
        
        private string CertificateThumbprint
        {
            get
            {
                if (string.IsNullOrEmpty(this.certificateThumbprint))
                {
                    ServiceProviderIdentityConfigurationSection serviceProviderConfiguration = ServiceProviderIdentityConfigurationSection.Settings;

                    // Only the first provider marked IsDefault is used; with none, the field stays
                    // empty and the section is scanned again on every read.
                    foreach (ServiceProviderIdentityElement valid in serviceProviderConfiguration.ValidServiceProviders)
                    {
                        if (valid.IsDefault)
                        {
                            this.certificateThumbprint = valid.Thumbprint;
                            break;
                        }
                    }
                }

                return this.certificateThumbprint;
            }
        }

        private void SetupInboundHost(ref ServiceHost host)
        {
            X509Certificate2 certificate;

            if (this.IsPKIStoreEnabled)
            {
                certificate = this.GetPKICertificate();
            }
            else
            {
                certificate = this.GetWindowsCertificate();
            }

            host.Credentials.ServiceCertificate.Certificate = certificate;
            // PeerOrChainTrust accepts a client certificate that is either in the TrustedPeople
            // store or chains to a trusted root.
            host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "Dorvafen Standard Adapter Service";
        }
    }
}
