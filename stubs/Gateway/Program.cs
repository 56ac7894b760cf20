// Stand-in for the Dorvafen Gateway, the remote server that the adapter sends to and that cannot
// be had here. It hosts the gateway's service contract on localhost until stopped: messages with a
// destination are queued as files in that destination's folder, the rest are printed, and each is
// answered as delivered.
namespace Dorvafen.Gateway
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.Threading;
    using Dorvafen.ScriptExchange.DataContracts;
    using Dorvafen.ScriptExchangeAdapter.StandardAdapter.DorvafenGateway;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class GatewayService : IInterfaceService
    {
        internal static string QueueFolder
        {
            get { return ConfigurationManager.AppSettings["Gateway.QueueFolder"]; }
        }

        public List<PingResult> Ping()
        {
            bool queueWritable;
            try
            {
                Directory.CreateDirectory(QueueFolder);
                string probe = Path.Combine(QueueFolder, Guid.NewGuid().ToString("N") + ".ping");
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                queueWritable = true;
            }
            catch (Exception)
            {
                queueWritable = false;
            }
            return new List<PingResult>() { new PingResult() { IsSuccessful = true }, new PingResult() { IsSuccessful = queueWritable } };
        }

        public DorvafenAdapterMessage ReceiveDorvafenMessage(DorvafenAdapterMessage requestMessage)
        {
            DorvafenAdapterMessageHeader header = requestMessage.Header;
            if (header.Destination == null)
            {
                Console.WriteLine("{0} from {1}: {2}", header.MessageType, header.Sender.EntityId, requestMessage.Payload);
            }
            else
            {
                string folder = Path.Combine(QueueFolder, header.Destination.EntityId);
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, string.Format("{0}_{1}_{2}.xml", header.MessageType, header.ConversationId, Guid.NewGuid().ToString("N")));
                using (FileStream stream = File.Create(file))
                {
                    new DataContractSerializer(typeof(DorvafenAdapterMessage)).WriteObject(stream, requestMessage);
                }
                Console.WriteLine("{0} from {1} queued as {2}", header.MessageType, header.Sender.EntityId, file);
            }
            header.Status = DorvafenAdapterMesssageStatus.Delivered;
            return requestMessage;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            using (ServiceHost host = new ServiceHost(new GatewayService()))
            {
                host.Open();
                Console.WriteLine("Dorvafen Gateway stand-in listening; queue folder {0}. Enter or Ctrl-C stops it.", Path.GetFullPath(GatewayService.QueueFolder));
                // With no console input (started in the background) it runs until killed.
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
