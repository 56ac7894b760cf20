/*
 * Single-instance WCF service that parks undeliverable adapter messages as files and replays them.
 * StoreMessage serializes a message into the configured folder, under a name IOHelper builds from
 * its type, SCID, a fresh GUID, conversation and destination. ForwardMessages, run on the host's
 * timer, sends the files whose names IOHelper can parse, oldest creation time first, with a new
 * gateway client for each. Each file is deleted once sent, and the run stops at the first failure,
 * so later files never overtake an earlier one. Both methods hold syncRoot, so within this
 * instance storing and forwarding never interleave.
 */
namespace Dorvafen.ScriptExchangeAdapter
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.Xml;
    using Dorvafen.ScriptExchange.DataContracts;
    using Dorvafen.ScriptExchangeAdapter.StandardAdapter.DorvafenGateway;

    /// <summary>
    /// Keeps messages that could not reach the gateway as files, and forwards them oldest first
    /// when it answers again. Every step is recorded in the activity log.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class StoreAndForwardProvider : IStoreAndForward
    {
        /// <summary>
        /// Also serializes every RecordActivity call, so writes to the activity log never overlap.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// A single serializer both writes and reads the stored files, so stored files and readers
        /// always agree on the format.
        /// </summary>
        private readonly DataContractSerializer serializer = new DataContractSerializer(typeof(DorvafenAdapterMessage));

        public StoreAndForwardProvider()
        {
            // The folder must exist before the first file is stored. A missing Location key makes
            // construction throw.
            Directory.CreateDirectory(Location);
        }

        public int IntervalInSeconds
        {
            // Read and parsed on every access. A missing key throws ArgumentNullException.
            get { return int.Parse(ConfigurationManager.AppSettings["StoreAndForward.IntervalInSeconds"]); }
        }

        private string Location
        {
            get { return ConfigurationManager.AppSettings["StoreAndForward.Location"]; }
        }

        private string GatewayEndpointName
        {
            get { return ConfigurationManager.AppSettings["StoreAndForward.GatewayEndpointName"]; }
        }

        private string LogFile
        {
            get { return ConfigurationManager.AppSettings["StoreAndForward.LogFile"]; }
        }

        public void StoreMessage(DorvafenAdapterMessage message, string messageType, string conversationId, string destinationId)
        {
            lock (syncRoot)
            {
                // The payload is parsed only to find the SCID for the file name. Non-XML payload
                // throws before any file is written, and a payload without a SCID gives an empty
                // SCID.
                string scid = MessageBuilder.ExtractSCID(MessageBuilder.AssembleMessage(message.Payload, messageType));
                // The fresh GUID keeps names unique even when two messages share type, SCID and
                // conversation.
                string filename = IOHelper.GetFilename(Location, messageType, scid, Guid.NewGuid(), conversationId, destinationId);
                using (FileStream stream = File.Create(filename))
                {
                    serializer.WriteObject(stream, message);
                }
                // Recorded only after the file is fully written and closed.
                RecordActivity("stored", filename, null);
            }
        }

        public void ForwardMessages()
        {
            lock (syncRoot)
            {
                // Files whose names IOHelper cannot parse are skipped. Only names it built are
                // treated as stored messages.
                var stored = new DirectoryInfo(Location).GetFiles()
                    .Where(f => IOHelper.GetFilenameParameters(f.FullName) != null)
                    .OrderBy(f => f.CreationTimeUtc);
                foreach (FileInfo file in stored)
                {
                    // A new client per file means one failed send cannot leave a faulted channel
                    // for the next file.
                    InterfaceServiceClient client = new InterfaceServiceClient(GatewayEndpointName);
                    try
                    {
                        DorvafenAdapterMessage message;
                        using (FileStream stream = file.OpenRead())
                        {
                            message = (DorvafenAdapterMessage)serializer.ReadObject(stream);
                        }
                        client.ReceiveDorvafenMessage(message);
                        client.Close();
                    }
                    catch (Exception ex)
                    {
                        client.Abort();
                        RecordActivity("failed", file.FullName, ex.Message);
                        // Returning stops the whole run and leaves this file and all later ones in
                        // place. The next timer run starts again from the oldest.
                        return;
                    }
                    // A file is deleted only after a successful send and close.
                    file.Delete();
                    RecordActivity("forwarded", file.FullName, null);
                }
            }
        }

        private void RecordActivity(string type, string filename, string error)
        {
            // Loads the whole log and saves it back for every entry, so each entry costs a full
            // read and rewrite of the file.
            XmlDocument log = IOHelper.GetLogFile(LogFile);
            XmlElement activity = log.CreateElement("Activity");
            activity.SetAttribute("type", type);
            activity.SetAttribute("file", Path.GetFileName(filename));
            // The "o" format is the round-trip form, which includes the local UTC offset.
            activity.SetAttribute("time", DateTime.Now.ToString("o"));
            if (error != null)
            {
                // A failure's exception message becomes the element's text. Stored and forwarded
                // entries carry no text.
                activity.InnerText = error;
            }
            log.DocumentElement.AppendChild(activity);
            log.Save(LogFile);
        }
    }
}
