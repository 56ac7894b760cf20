/*
 * Provides the shared fixture for the adapter tests: a TestGateway that serves the gateway's
 * IInterfaceService contract on a fixed local address, and AdapterTestBase, from which each test
 * class derives. xUnit builds a new test-class instance for every test, so each test gets a fresh
 * gateway, its own temp folder with a store subfolder, and the default appSettings written again.
 * Because the gateway address and the config file are shared, tests in the assembly run one at a
 * time. Set changes settings mid-test, WaitFor polls for background work, and Activities reads the
 * store-and-forward log.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter.StandardAdapter.DorvafenGateway;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Adapter.Tests
{
    /// <summary>
    /// A gateway on this machine whose replies a test shapes: ping results, or a fault for every message.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TestGateway : IInterfaceService, IDisposable
    {
        private readonly ServiceHost host;
        /// <summary>
        /// Every ping gets this same list back, two successes by default, and tests replace it to
        /// shape the answer.
        /// </summary>
        public List<PingResult> PingResults = new List<PingResult>() { new PingResult() { IsSuccessful = true }, new PingResult() { IsSuccessful = true } };
        /// <summary>
        /// While this is non-null, every incoming message is refused with a ServiceFault carrying
        /// this code and is not recorded.
        /// </summary>
        public string FaultCode;
        /// <summary>
        /// Incremented with Interlocked because ConcurrencyMode.Multiple lets calls run on several
        /// threads at once.
        /// </summary>
        public int Pings;
        /// <summary>
        /// Guarded by locking the list itself, both when adding and in ReceivedOfType.
        /// </summary>
        public List<DorvafenAdapterMessage> Received = new List<DorvafenAdapterMessage>();

        public TestGateway()
        {
            // Hosting this instance requires InstanceContextMode.Single, so every call reaches the
            // fields the test has set.
            host = new ServiceHost(this, new Uri[0]);
            host.AddServiceEndpoint(typeof(IInterfaceService), new BasicHttpBinding(), "http://localhost:8740/Gateway");
            host.Open();
        }

        public List<PingResult> Ping()
        {
            Interlocked.Increment(ref Pings);
            return PingResults;
        }

        public DorvafenAdapterMessage ReceiveDorvafenMessage(DorvafenAdapterMessage requestMessage)
        {
            if (FaultCode != null)
            {
                throw new FaultException<ServiceFault>(new ServiceFault() { Code = FaultCode, Message = "refused" }, "refused");
            }
            lock (Received)
            {
                Received.Add(requestMessage);
            }
            // The same message comes back marked Delivered, which is the reply the send test
            // checks.
            requestMessage.Header.Status = DorvafenAdapterMesssageStatus.Delivered;
            return requestMessage;
        }

        public List<DorvafenAdapterMessage> ReceivedOfType(string messageType)
        {
            lock (Received)
            {
                // ToList copies the matches inside the lock, so callers get a snapshot while other
                // calls keep adding.
                return Received.Where(m => m.Header.MessageType == messageType).ToList();
            }
        }

        public void Dispose()
        {
            // Only an opened host is closed, so Dispose does nothing after a test has already
            // closed the gateway to simulate its absence.
            if (host.State == CommunicationState.Opened)
            {
                host.Close();
            }
        }
    }

    /// <summary>
    /// Gives each test the default settings, its own folders and a running test gateway.
    /// </summary>
    public abstract class AdapterTestBase : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps each test's debug copies, stored files and log apart from
        /// the others.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "adapter-tests", Guid.NewGuid().ToString("N"));
        protected readonly TestGateway Gateway = new TestGateway();

        protected AdapterTestBase()
        {
            Directory.CreateDirectory(StoreFolder);
            // These defaults are written again for every test, undoing whatever an earlier test
            // set.
            Set("StoreAndForwardEnabled", "true",
                "StoreAndForwardMessageTypeExceptions", "CANCELPRESCRIPTION",
                "ConnectionKeepAlive", "false",
                "ConnectionPersistenceInMinutes", "10",
                "ConnectionKeepAliveIntervalInSeconds", "240",
                "MessageDebugLocation", Path.Combine(Folder, "debug"),
                "StoreAndForward.Location", StoreFolder,
                "StoreAndForward.LogFile", LogFile);
        }

        protected string StoreFolder
        {
            get { return Path.Combine(Folder, "store"); }
        }

        protected string LogFile
        {
            get { return Path.Combine(Folder, "activity.xml"); }
        }

        /// <summary>
        /// Sets appSettings of the test's config file, given as key, value, key, value...
        /// </summary>
        protected static void Set(params string[] keysAndValues)
        {
            // Opens the running domain's own config file, so saved changes land where later reads
            // of appSettings look.
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                // Removing first replaces a key's value, whereas adding to an existing key would
                // not.
                config.AppSettings.Settings.Remove(keysAndValues[i]);
                config.AppSettings.Settings.Add(keysAndValues[i], keysAndValues[i + 1]);
            }
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
            // Mono's RefreshSection keeps the configuration it read first: drop it, so the next read opens the file again.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            system.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(system, null);
        }

        protected static void WaitFor(Func<bool> condition)
        {
            // Polls every 100 ms for up to 15 seconds and then asserts once more, so a condition
            // that never holds fails the test instead of hanging it.
            DateTime deadline = DateTime.Now.AddSeconds(15);
            while (!condition() && DateTime.Now < deadline)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// The activity types recorded in the store-and-forward log, in order.
        /// </summary>
        protected string[] Activities()
        {
            XmlDocument log = new XmlDocument();
            log.Load(LogFile);
            // Each child element of the log's root is one activity, and its type attribute holds
            // values such as stored, forwarded or failed.
            return log.DocumentElement.ChildNodes.Cast<XmlElement>().Select(e => e.GetAttribute("type")).ToArray();
        }

        public virtual void Dispose()
        {
            // Closing the gateway frees its fixed address for the gateway the next test opens.
            Gateway.Dispose();
        }
    }
}
