/*
 * Checks StoreAndForwardProvider's file store along with the MessageBuilder and IOHelper helpers
 * it uses. Store builds a NewPrescription from PRESCRIBER01 to PHARMACY01 and writes it to the
 * store folder. ForwardMessages then sends each stored file to the test gateway, deleting the
 * files it delivers and keeping them when the gateway is gone. Each step is also checked in the
 * activity log that Activities reads.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter;
using Xunit;

namespace Adapter.Tests
{
    public class StoreAndForwardTests : AdapterTestBase
    {
        private const string Script = "<Script><SCID>HIC001ABC</SCID></Script>";

        private static void Store(StoreAndForwardProvider provider)
        {
            DorvafenAdapterMessage message = MessageBuilder.CreateAdapterMessage(Script, "NewPrescription", Guid.NewGuid(), "PRESCRIBER01", "PHARMACY01");
            // The third and fourth arguments are written into the file name, where they come back
            // as parameters 3 and 4.
            provider.StoreMessage(message, "NewPrescription", "conversation", "PHARMACY01");
        }

        [Fact]
        public void StoredMessageIsOneFileNamedByIOHelper()
        {
            Store(new StoreAndForwardProvider());

            string file = Assert.Single(Directory.GetFiles(StoreFolder));
            string[] parameters = IOHelper.GetFilenameParameters(file);
            // Parameter 0 is the message type, 1 is the SCID from the payload, and 4 keeps the
            // .xml extension; parameter 2 is not checked here.
            Assert.Equal(new[] { "NewPrescription", "HIC001ABC" }, new[] { parameters[0], parameters[1] });
            Assert.Equal(new[] { "conversation", "PHARMACY01.xml" }, new[] { parameters[3], parameters[4] });
            Assert.Equal(new[] { "stored" }, Activities());
        }

        [Fact]
        public void ForwardingDeliversStoredMessagesAndRemovesThem()
        {
            StoreAndForwardProvider provider = new StoreAndForwardProvider();
            Store(provider);
            Store(provider);

            provider.ForwardMessages();

            Assert.Equal(2, Gateway.ReceivedOfType("NewPrescription").Count);
            // Forwarding has finished before this line, so the list is read directly without
            // taking its lock.
            Assert.Equal(Script, Gateway.Received[0].Payload);
            Assert.Empty(Directory.GetFiles(StoreFolder));
            Assert.Equal(new[] { "stored", "stored", "forwarded", "forwarded" }, Activities());
        }

        [Fact]
        public void ForwardingWithNoGatewayKeepsTheFileAndRecordsTheFailure()
        {
            StoreAndForwardProvider provider = new StoreAndForwardProvider();
            Store(provider);
            Store(provider);
            // Closing the gateway's host after storing makes every forward fail to connect.
            Gateway.Dispose();

            provider.ForwardMessages();

            Assert.Equal(2, Directory.GetFiles(StoreFolder).Length);
            // Both files remain, yet the log gains a single failed entry rather than one for each
            // file.
            Assert.Equal(new[] { "stored", "stored", "failed" }, Activities());
        }

        [Fact]
        public void FilesNotNamedByIOHelperAreNotForwarded()
        {
            // Names without the expected parts, including a five-part name whose middle part is
            // not a Guid, are expected to give null rather than throw.
            Assert.Null(IOHelper.GetFilenameParameters(Path.Combine(StoreFolder, "notes.xml")));
            Assert.Null(IOHelper.GetFilenameParameters(Path.Combine(StoreFolder, "a_b_notaguid_c_d.xml")));
        }

        [Fact]
        public void AssembleMessageParsesStringsKeepsDocumentsAndSerializesObjects()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(Script);
            AdapterVersion version = new AdapterVersion() { AssemblyName = "adapter", VersionNo = "1.2" };

            // A string payload is parsed into a new document, a document is returned as the same
            // object, and any other object is serialized under a root element named after the
            // message type.
            Assert.Equal(Script, MessageBuilder.AssembleMessage(Script, "NewPrescription").OuterXml);
            Assert.Same(document, MessageBuilder.AssembleMessage(document, "NewPrescription"));
            XmlDocument serialized = MessageBuilder.AssembleMessage(version, "AdapterVersionAudit");
            Assert.Equal("AdapterVersionAudit", serialized.DocumentElement.Name);
            // The lookup uses the first child's namespace URI because the serialized elements sit
            // in a namespace, where the local name alone would not find VersionNo.
            Assert.Equal("1.2", serialized.DocumentElement["VersionNo", serialized.DocumentElement.FirstChild.NamespaceURI].InnerText);
            // Text that is not XML is expected to surface as the parser's XmlException, not as an
            // adapter fault.
            Assert.Throws<XmlException>(() => MessageBuilder.AssembleMessage("not xml", "NewPrescription"));
        }

        [Fact]
        public void ExtractSCIDFindsTheFirstSCIDInAnyNamespaceOrNothing()
        {
            XmlDocument withScid = new XmlDocument();
            withScid.LoadXml("<Script xmlns='urn:script'><Item><SCID>FIRST</SCID></Item><SCID>SECOND</SCID></Script>");
            XmlDocument withoutScid = new XmlDocument();
            withoutScid.LoadXml("<Script><Id>1</Id></Script>");

            // The SCID nested under Item comes first in document order, so FIRST is expected even
            // though the default namespace urn:script applies.
            Assert.Equal("FIRST", MessageBuilder.ExtractSCID(withScid));
            // With no SCID element the result is an empty string, not null.
            Assert.Equal(string.Empty, MessageBuilder.ExtractSCID(withoutScid));
        }
    }
}
