/*
 * Data contracts exchanged with the gateway and with the adapter's callers, all in one contract
 * namespace. Member names default to the property names, so renaming a property or the namespace
 * changes the wire format the other side expects. DorvafenAdapterMessage pairs a header with the
 * payload as an XML string.
 */
namespace Dorvafen.ScriptExchange.DataContracts
{
    using System;
    using System.Runtime.Serialization;

    static class ContractNamespace
    {
        /// <summary>
        /// Shared by every contract here. Both ends must use the same value to deserialize each
        /// other's messages.
        /// </summary>
        public const string Uri = "http://dorvafen.com.au/integration/v1/datacontracts";
    }

    [DataContract(Namespace = ContractNamespace.Uri)]
    public class DorvafenAdapterMessage
    {
        [DataMember]
        public DorvafenAdapterMessageHeader Header { get; set; }

        /// <summary>
        /// Holds the message XML as text, which MessageBuilder takes from the document's OuterXml.
        /// </summary>
        [DataMember]
        public string Payload { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Uri)]
    public class DorvafenAdapterMessageHeader
    {
        [DataMember]
        public string MessageType { get; set; }

        [DataMember]
        public Guid ConversationId { get; set; }

        [DataMember]
        public DorvafenAdapterServiceProvider Sender { get; set; }

        /// <summary>
        /// Null when the message has no destination. MessageBuilder leaves it unset for a null or
        /// empty destination id.
        /// </summary>
        [DataMember]
        public DorvafenAdapterServiceProvider Destination { get; set; }

        /// <summary>
        /// Messages are built with New. The reply comes back with Delivered when the receiving side
        /// marks it so.
        /// </summary>
        [DataMember]
        public DorvafenAdapterMesssageStatus Status { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Uri)]
    public class DorvafenAdapterServiceProvider
    {
        [DataMember]
        public string EntityId { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Uri)]
    public enum DorvafenAdapterMesssageStatus
    {
        /// <summary>
        /// Members serialize by name, so renaming one changes the value on the wire.
        /// </summary>
        [EnumMember]
        New,
        [EnumMember]
        Delivered
    }

    [DataContract(Namespace = ContractNamespace.Uri)]
    public class PingResult
    {
        [DataMember]
        public bool IsSuccessful { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Uri)]
    public class ServiceFault
    {
        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Message { get; set; }
    }

    [DataContract(Namespace = ContractNamespace.Uri)]
    public class AdapterVersion
    {
        [DataMember]
        public string AssemblyName { get; set; }

        [DataMember]
        public string VersionNo { get; set; }

        [DataMember]
        public string BaseVersionNo { get; set; }

        [DataMember]
        public bool IsInherited { get; set; }
    }
}
