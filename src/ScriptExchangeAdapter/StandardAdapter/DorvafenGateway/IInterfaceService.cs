namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter.DorvafenGateway
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://dorvafen.com.au/integration/v1", ConfigurationName="DorvafenGateway.IInterfaceService")]
    public interface IInterfaceService
    {
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Gateway:Ping:v1:Request", ReplyAction="urn:Dorvafen:Gateway:Ping:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://dorvafen.com.au/integration/v1/IInterfaceService/PingServiceFaultFault", Name="ServiceFault")]
        System.Collections.Generic.List<Dorvafen.ScriptExchange.DataContracts.PingResult> Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:Dorvafen:Gateway:ReceiveDorvafenMessage:v1:Request", ReplyAction="urn:Dorvafen:Gateway:ReceiveDorvafenMessage:v1:Response")]
        [System.ServiceModel.FaultContractAttribute(typeof(Dorvafen.ScriptExchange.DataContracts.ServiceFault), Action="http://dorvafen.com.au/integration/v1/IInterfaceService/ReceiveDorvafenMessageServiceFau" +
            "ltFault", Name="ServiceFault")]
        Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage ReceiveDorvafenMessage(Dorvafen.ScriptExchange.DataContracts.DorvafenAdapterMessage requestMessage);
    }
}
