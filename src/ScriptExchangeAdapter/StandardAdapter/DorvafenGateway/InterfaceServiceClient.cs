namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter.DorvafenGateway
{
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts;
    

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class InterfaceServiceClient : System.ServiceModel.ClientBase<IInterfaceService>, IInterfaceService
    {
        
        public InterfaceServiceClient()
        {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public InterfaceServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public InterfaceServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

        public System.Collections.Generic.List<PingResult> Ping()
        {
            return base.Channel.Ping();
        }

        public DorvafenAdapterMessage ReceiveDorvafenMessage(DorvafenAdapterMessage requestMessage)
        {
            return base.Channel.ReceiveDorvafenMessage(requestMessage);
        }
    }
}
