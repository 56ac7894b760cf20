using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.ServiceProcess;
using Dorvafen.ScriptExchangeAdapter;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;
using System.Security.Cryptography.X509Certificates;
using dorvaFen.Adapter.Common.Interfaces;

namespace dorvaFen.Adapter.StandardAdapter
{
    class AdapterServiceHost : ServiceBase
    {
        private ServiceHost _host;

        public AdapterServiceHost()
        {
            InitializeComponent();
        }

        public void StartDebug()
        {
            OnStart(null);
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                LogHelper.WriteInfo("Adapter Service Host is initialising...");

                _host = new ServiceHost(new AdapterService());

                // Credentials must be set before Open; the host cannot change them once opened.
                SetupInboundHost(ref _host);

                _host.Open();

                LogHelper.WriteInfo("Adapter Service Host is active.");
            }
            catch (Exception ex)
            {
                // Start errors are written to the event log and rethrown, so the service does not
                // report running with no host open.
                EventLog.WriteEntry("Dorvafen Standard Adapter Service", String.Format("error starting service {0} {1}",ex.Message,ex.StackTrace), EventLogEntryType.Error);
                throw;
            }
        }

        protected override void OnStop()
        {
            // Close and release service host object
            if (_host != null && _host.State == CommunicationState.Faulted)
            {
                _host.Abort();
            }
            if (_host != null
                && _host.State != CommunicationState.Closed)
            {
                _host.Close();
            }
            _host = null;
        }

        private void SetupInboundHost(ref ServiceHost host)
        {
            var storagehelper = new dorvaFen.Adapter.Common.CertificateStore();
            X509Certificate2 cert= storagehelper.GetDefaultEntityCertificate();
            // The default entity certificate identifies this service, and clients must present a
            // peer-trusted or chain-trusted certificate.
            host.Credentials.ServiceCertificate.Certificate = cert;
            host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
        }
        #region Windows Services

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "Dorvafen Standard Adapter Service";
        }

        #endregion

    }
}
