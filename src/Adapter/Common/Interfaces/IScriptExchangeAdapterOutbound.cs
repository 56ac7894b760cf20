/*
 * WCF contract of the adapter's outbound service. Every operation names a versioned urn action for
 * its request and reply and declares ServiceFault as its typed fault. Callers therefore receive
 * FaultException<ServiceFault>, the kind ExceptionHelper builds. Apart from GetAdapterVersion,
 * each operation comes twice: one form leaves the sender to the adapter, and a WithSenderId form
 * takes the sender's entity id explicitly. The action strings and fault actions must match what
 * the generated client sends, so changing one breaks the pairing of calls.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;

namespace dorvaFen.Adapter.Common.Interfaces
{
    /// <summary>
    /// The adapter's outbound service, as the generated ScriptExchangeAdapterOutboundClient calls it.
    /// </summary>
    [ServiceContract(Namespace = "http://dorvafen.com.au/integration/v1")]
    public interface IScriptExchangeAdapterOutbound
    {
        /// <summary>
        /// Returns a new SCID as a string. The WithSenderId form below is the same call for a named
        /// sender.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCID:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/GenerateSCIDServiceFaultFault", Name = "ServiceFault")]
        string GenerateSCID();

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GenerateSCIDWithSenderId:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/GenerateSCIDWithSenderIdServiceFaultFault", Name = "ServiceFault")]
        string GenerateSCIDWithSenderId(string senderid);

        /// <summary>
        /// The message parameter is typed object, so the serializer accepts only the runtime types
        /// listed in ServiceKnownType. A payload of any other type fails to serialize. Returns the
        /// adapter message after it has been handed on.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessage:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/SendDorvafenMessageServiceFaultFault", Name = "ServiceFault")]
        [ServiceKnownType(typeof(PingResult))]
        [ServiceKnownType(typeof(ServiceFault))]
        [ServiceKnownType(typeof(DorvafenAdapterMessage))]
        [ServiceKnownType(typeof(DorvafenAdapterMessageHeader))]
        [ServiceKnownType(typeof(PingResult[]))]
        [ServiceKnownType(typeof(DorvafenAdapterServiceProvider))]
        [ServiceKnownType(typeof(DorvafenAdapterMesssageStatus))]
        DorvafenAdapterMessage SendDorvafenMessage(object message, string messagetype, Guid conversationid, string destinationid);

        /// <summary>
        /// Carries the same known-type list as SendDorvafenMessage in a different order; order does
        /// not matter. A type added to one list should be added to the other, so both forms accept
        /// the same payloads.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:SendDorvafenMessageWithSenderId:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/SendDorvafenMessageWithSenderIdServiceFaultFault", Name = "ServiceFault")]
        [ServiceKnownType(typeof(PingResult))]
        [ServiceKnownType(typeof(ServiceFault))]
        [ServiceKnownType(typeof(DorvafenAdapterMessageHeader))]
        [ServiceKnownType(typeof(PingResult[]))]
        [ServiceKnownType(typeof(DorvafenAdapterMessage))]
        [ServiceKnownType(typeof(DorvafenAdapterServiceProvider))]
        [ServiceKnownType(typeof(DorvafenAdapterMesssageStatus))]
        DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, Guid conversationid, string senderid, string destinationid);

        /// <summary>
        /// Returns one PingResult per check made. Each result carries only a success flag.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:Ping:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:Ping:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/PingServiceFaultFault", Name = "ServiceFault")]
        List<PingResult> Ping();

        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:PingWithSenderId:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/PingWithSenderIdServiceFaultFault", Name = "ServiceFault")]
        List<PingResult> PingWithSenderId(string senderid);

        /// <summary>
        /// Returns the adapter's AdapterVersion data contract, which gives the assembly name,
        /// version, base version and whether the adapter is inherited.
        /// </summary>
        [OperationContract(Action = "urn:Dorvafen:Adapter:Outbound:GetAdapterVersion:v1:Request", ReplyAction = "urn:Dorvafen:Adapter:Outbound:GetAdapterVersion:v1:Response")]
        [FaultContract(typeof(ServiceFault), Action = "http://dorvafen.com.au/integration/v1/IScriptExchangeAdapterOutbound/GetAdapterVersionServiceFaultFault", Name = "ServiceFault")]
        AdapterVersion GetAdapterVersion();
    }
}
