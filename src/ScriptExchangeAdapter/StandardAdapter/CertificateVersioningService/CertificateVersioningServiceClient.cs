namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter.CertificateVersioningService
{
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts;
    

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    internal class CertificateVersioningServiceClient : System.ServiceModel.ClientBase<ICertificateVersioningService>, ICertificateVersioningService
    {
        
        public CertificateVersioningServiceClient()
        {
        }
        
        public CertificateVersioningServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public CertificateVersioningServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public CertificateVersioningServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public CertificateVersioningServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

        public Dorvafen.ScriptExchange.DataContracts.CertificateInformation.CertificateInformation GetCertificateByVersion(string version)
        {
            return base.Channel.GetCertificateByVersion(version);
        }

        public System.Collections.Generic.List<Dorvafen.ScriptExchange.DataContracts.CertificateInformation.CertificateInformation> GetCertificates()
        {
            return base.Channel.GetCertificates();
        }
    }
}
