namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter.StoreAndForward
{
    using System;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts;
    
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://dorvafen.com.au/integration/v1", ConfigurationName="StoreAndForward.IStoreAndForward")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface IStoreAndForward
    {
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:StoreAndForward:StoreMessage:v1:Request", ReplyAction="urn:Dorvafen:Adapter:StoreAndForward:StoreMessage:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://dorvafen.com.au/integration/v1/IStoreAndForward/StoreMessageServiceFaultFault", Name="ServiceFault")]
        void StoreMessage(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId);
    }
}
