/*
 * Handles each inbound adapter message by parsing its XML payload and stamping a Success operation
 * result into it through the base class. The XML is then written back into the same message
 * object, which is returned. One service instance serves every call, and a payload that is not
 * well-formed XML makes LoadXml throw.
 */
namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter
{
    using System.Xml;
    using Dorvafen.ScriptExchange.DataContracts;
    using System.ServiceModel;
    using Dorvafen.ScriptExchange.DataContracts.QueuePollMessage;
    using Dorvafen.ScriptExchange.DataContracts.ScriptReceipt;
    using Dorvafen.ScriptExchange.DataContracts.EventAdvice;
    using Dorvafen.ScriptExchange.DataContracts.ErrorNotification;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class StandardAdapterService : ScriptExchangeAdapterBaseClass {

        #region Service Implementation

        protected override DorvafenAdapterMessage ProcessMessage(DorvafenAdapterMessage message) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(message.Payload);
            SetOperationResult(ref doc, OperationResultType.Success);
            message.Payload = doc.OuterXml;
            return message;
        }
  
        #endregion
    }
}
