namespace Dorvafen.ScriptExchangeAdapter
{
    using System;
    using System.Runtime.Serialization;
    using System.Xml;
    using Dorvafen.ScriptExchange.DataContracts;

    /// <summary>
    /// Turns what a prescribing system sends into message XML and wraps it for the gateway.
    /// </summary>
    public static class MessageBuilder
    {
        /// <summary>
        /// A string is parsed, an XmlDocument is used as it is, any other object is serialized
        /// under a root element named after the message type.
        /// </summary>
        public static XmlDocument AssembleMessage(object message, string messageType)
        {
            if (message is XmlDocument)
            {
                return (XmlDocument)message;
            }

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            if (message is string)
            {
                document.LoadXml((string)message);
                return document;
            }

            DataContractSerializer serializer = new DataContractSerializer(message.GetType(), messageType, string.Empty);
            using (XmlWriter writer = document.CreateNavigator().AppendChild())
            {
                serializer.WriteObject(writer, message);
            }
            return document;
        }

        /// <summary>
        /// The text of the first SCID element, or empty when there is none.
        /// </summary>
        public static string ExtractSCID(XmlDocument message)
        {
            XmlNode scid = message.SelectSingleNode("//*[local-name()='SCID']");
            return scid == null ? string.Empty : scid.InnerText;
        }

        public static DorvafenAdapterMessage CreateAdapterMessage(string payload, string messageType, Guid conversationId, string senderId, string destinationId)
        {
            DorvafenAdapterMessageHeader header = new DorvafenAdapterMessageHeader();
            header.MessageType = messageType;
            header.ConversationId = conversationId;
            header.Sender = new DorvafenAdapterServiceProvider() { EntityId = senderId };
            header.Destination = string.IsNullOrEmpty(destinationId) ? null : new DorvafenAdapterServiceProvider() { EntityId = destinationId };
            header.Status = DorvafenAdapterMesssageStatus.New;
            return new DorvafenAdapterMessage() { Header = header, Payload = payload };
        }
    }
}
