namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter.StoreAndForward
{
    using System.Diagnostics;
    using Dorvafen.ScriptExchange.DataContracts;
    using System.ServiceModel;
    

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class StoreAndForwardClient : System.ServiceModel.ClientBase<IStoreAndForward>, IStoreAndForward
    {
        
        public StoreAndForwardClient()
        {
        }
        
        public StoreAndForwardClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public StoreAndForwardClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public StoreAndForwardClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public StoreAndForwardClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public void StoreMessage(DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId)
        {
            base.Channel.StoreMessage(message, messageType, conversationId, destinationId);
        }
    }
}
