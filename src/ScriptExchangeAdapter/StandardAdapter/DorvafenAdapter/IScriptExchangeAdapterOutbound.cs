namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter.DorvafenAdapter
{
    using System;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://dorvafen.com.au/integration/v1", ConfigurationName="DorvafenAdapter.IScriptExchangeAdapterOutbound")]
    public interface IScriptExchangeAdapterOutbound
    {
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/GenerateSCIDServiceF" +
            "aultFault", Name="ServiceFault")]
        string GenerateSCID();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/GenerateSCIDWithSe" +
            "nderIdServiceFaultFault", Name="ServiceFault")]
        string GenerateSCIDWithSenderId(string senderid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/SendDorvafenMessageServ" +
            "iceFaultFault", Name="ServiceFault")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.PingResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessageHeader))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.PingResult[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterServiceProvider))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMesssageStatus))]
        Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage SendDorvafenMessage(object message, string messagetype, System.Guid conversationid, string destinationid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/SendDorvafenMessageWit" +
            "hSenderIdServiceFaultFault", Name="ServiceFault")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.PingResult))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessageHeader))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.PingResult[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterServiceProvider))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMesssageStatus))]
        Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, System.Guid conversationid, string senderid, string destinationid);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Adapter:Outbound:Ping:v1:Request", ReplyAction="urn:Dorvafen:Adapter:Outbound:Ping:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/PingServiceFaultFau" +
            "lt", Name="ServiceFault")]
        Dorvafen.ScriptExchange.DataContracts.PingResult[] Ping();
    }
}
