namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter.DorvafenAdapter
{
    using System.Diagnostics;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class ScriptExchangeAdapterInboundClient : System.ServiceModel.ClientBase<IScriptExchangeAdapterInbound>, IScriptExchangeAdapterInbound {
        
        public ScriptExchangeAdapterInboundClient() {
        }
        
        public ScriptExchangeAdapterInboundClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ScriptExchangeAdapterInboundClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScriptExchangeAdapterInboundClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScriptExchangeAdapterInboundClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public DorvafenAdapterMessage ReceiveDorvafenMessage(DorvafenAdapterMessage message) {
            return base.Channel.ReceiveDorvafenMessage(message);
        }
    }
}
