/*
 * Exercises AdapterCore against the local test gateway that AdapterTestBase starts for each test.
 * The tests cover SCID generation per sender, a send through the hosted outbound service, the
 * codes and stored files a failed send leaves, pings, and the background ping and version-audit
 * rounds. Settings come from the config file the base class rewrites, so a test that calls Set
 * does it before the core reads the key. Counts of two follow from the two senders the tests
 * expect, PRESCRIBER01 and PRESCRIBER02.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter;
using Dorvafen.ScriptExchangeAdapter.StandardAdapter.DorvafenAdapter;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.StandardAdapter;
using Xunit;

namespace Adapter.Tests
{
    public class AdapterCoreTests : AdapterTestBase
    {
        /// <summary>
        /// The SCID in this payload reappears in the name of the debug copy checked in the send
        /// test.
        /// </summary>
        private const string Script = "<Script><SCID>HIC001XYZ</SCID></Script>";

        [Fact]
        public void GenerateSCIDUsesTheSendersHealthIdentityCode()
        {
            AdapterCore core = new AdapterCore();

            // The default sender's code, HIC001, must be followed by exactly 32 uppercase
            // hexadecimal digits.
            Assert.Matches("^HIC001[0-9A-F]{32}$", core.GenerateSCID());
            // The configuration names PRESCRIBER02 twice: the later entry is the one kept.
            Assert.Matches("^HIC002[0-9A-F]{32}$", core.GenerateSCIDWithSenderId("PRESCRIBER02"));
            // A sender id that the configuration does not name is expected to fail with a
            // ServiceFault coded E99018, not to return an empty code.
            FaultException<ServiceFault> fault = Assert.Throws<FaultException<ServiceFault>>(() => core.GenerateSCIDWithSenderId("NOBODY"));
            Assert.Equal(ErrorCodes.E99018, fault.Detail.Code);
        }

        [Fact]
        public void SendThroughTheOutboundServiceReachesTheGatewayAndWritesTheDebugCopy()
        {
            // The outbound service listens on its own port, apart from the gateway's 8740, so both
            // can be open in the same test.
            const string address = "http://localhost:8742/Outbound";
            Guid conversation = Guid.NewGuid();
            DorvafenAdapterMessage reply;
            // Passing an instance hosts that one object for every call; leaving the using block
            // closes the endpoint before the assertions run.
            using (ServiceHost host = new ServiceHost(new AdapterService(), new Uri[0]))
            {
                host.AddServiceEndpoint(typeof(dorvaFen.Adapter.Common.Interfaces.IScriptExchangeAdapterOutbound), new BasicHttpBinding(), address);
                host.Open();
                ScriptExchangeAdapterOutboundClient client = new ScriptExchangeAdapterOutboundClient(new BasicHttpBinding(), new EndpointAddress(address));
                // No sender is given here, so the message the gateway receives is expected to
                // carry the default sender, PRESCRIBER01.
                reply = client.SendDorvafenMessage(Script, "NewPrescription", conversation, "PHARMACY01");
                client.Close();
            }

            Assert.Equal(DorvafenAdapterMesssageStatus.Delivered, reply.Header.Status);
            DorvafenAdapterMessage received = Assert.Single(Gateway.ReceivedOfType("NewPrescription"));
            Assert.Equal(new[] { "PRESCRIBER01", "PHARMACY01", Script }, new[] { received.Header.Sender.EntityId, received.Header.Destination.EntityId, received.Payload });
            // The debug copy's name joins the message type, the payload's SCID and the
            // conversation Guid with underscores.
            Assert.True(File.Exists(Path.Combine(Folder, "debug", "NewPrescription_HIC001XYZ_" + conversation + ".xml")));
            // The service's first background round has run, so its timer stays quiet through the other tests.
            WaitFor(() => Gateway.ReceivedOfType("AdapterVersionAudit").Count == 2);
        }

        /// <summary>
        /// Rows give the gateway's fault (null means no gateway at all), the message type, the
        /// store-and-forward switch, the code the caller sees and the files left in the store.
        /// E00001 comes back unchanged with one stored file, while an unknown E12345 becomes E99006
        /// with none. With no gateway, a NewPrescription gives E99016 with one file, but
        /// CancelPrescription, listed in capitals among the exceptions, and a disabled switch both
        /// give E99033 with none.
        /// </summary>
        [Theory]
        [InlineData("E00001", "NewPrescription", "true", ErrorCodes.E00001, 1)]
        [InlineData("E12345", "NewPrescription", "true", ErrorCodes.E99006, 0)]
        [InlineData(null, "NewPrescription", "true", ErrorCodes.E99016, 1)]
        [InlineData(null, "CancelPrescription", "true", ErrorCodes.E99033, 0)]
        [InlineData(null, "NewPrescription", "false", ErrorCodes.E99033, 0)]
        public void FailedSendIsStoredOnlyWhenTheGatewayIsUnavailable(string gatewayFault, string messageType, string storeAndForwardEnabled, string expectedCode, int expectedStored)
        {
            Set("StoreAndForwardEnabled", storeAndForwardEnabled);
            if (gatewayFault == null)
            {
                // Closing the gateway's host leaves nothing listening on its address, so the send
                // fails to connect instead of receiving a fault.
                Gateway.Dispose();
            }
            Gateway.FaultCode = gatewayFault;

            FaultException<ServiceFault> fault;
            // Given no base addresses or endpoints here, the host takes its endpoints from
            // configuration, and it stays open only while the send runs.
            using (ServiceHost storeAndForward = new ServiceHost(StoreAndForwardManager.Provider, new Uri[0]))
            {
                storeAndForward.Open();
                fault = Assert.Throws<FaultException<ServiceFault>>(() => new AdapterCore().SendDorvafenMessageWithSenderId(Script, messageType, Guid.NewGuid(), "PRESCRIBER02", "PHARMACY01"));
            }

            Assert.Equal(expectedCode, fault.Detail.Code);
            // The store folder starts empty for each test, so the count is exactly the files this
            // one send left.
            Assert.Equal(expectedStored, Directory.GetFiles(StoreFolder).Length);
        }

        [Fact]
        public void PingAnswersTheGatewaysResults()
        {
            AdapterCore core = new AdapterCore();

            // Both calls are expected to return the gateway's two PingResults, each through one
            // call to the gateway, which makes two pings in total.
            Assert.Equal(2, core.Ping().Count(r => r.IsSuccessful));
            Assert.Equal(2, core.PingWithSenderId("PRESCRIBER02").Count(r => r.IsSuccessful));
            Assert.Equal(2, Gateway.Pings);
        }

        /// <summary>
        /// The second round of DoPing and DoAdapterVersionAudit is expected to add nothing, leaving
        /// two pings and one audit per sender. The senders are sorted because the audits may arrive
        /// in either order, and each audit has a sender but no destination.
        /// </summary>
        [Fact]
        public void BackgroundPingAndVersionAuditRunOncePerSender()
        {
            AdapterCore core = new AdapterCore();

            core.DoPing(false);
            core.DoAdapterVersionAudit();
            core.DoPing(false);
            core.DoAdapterVersionAudit();

            Assert.Equal(2, Gateway.Pings);
            var audits = Gateway.ReceivedOfType("AdapterVersionAudit");
            Assert.Equal(new[] { "PRESCRIBER01", "PRESCRIBER02" }, audits.Select(m => m.Header.Sender.EntityId).OrderBy(id => id));
            Assert.All(audits, m => Assert.Null(m.Header.Destination));
        }

        /// <summary>
        /// Both rows are expected to count as a failed ping: one answer holds a failure and the
        /// other has a single result.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(true)]
        public void AFailedPingIsRetriedAndHoldsBackTheAudit(params bool[] results)
        {
            // The gateway returns this same list to every ping, so the retry sees the same answer.
            // Each DoPing is then expected to ping twice, giving four, and the audit between the
            // calls sends nothing.
            Gateway.PingResults = results.Select(ok => new PingResult() { IsSuccessful = ok }).ToList();
            AdapterCore core = new AdapterCore();

            core.DoPing(false);
            core.DoAdapterVersionAudit();
            core.DoPing(false);

            Assert.Equal(4, Gateway.Pings);
            Assert.Empty(Gateway.Received);
        }

        [Fact]
        public void AdapterVersionIsTheProgramsAssembly()
        {
            // A new domain with the test's setup lets the program's Main run apart from the test
            // runner and be unloaded afterwards.
            AppDomain program = AppDomain.CreateDomain("program", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Running the program's Main makes it the entry assembly, as in the service.
                program.ExecuteAssembly(typeof(AdapterCore).Assembly.Location);
                // DoCallBack returns nothing, so ReadAdapterVersion hands its result back as a
                // string array through the domain's data.
                program.DoCallBack(ReadAdapterVersion);
                Version version = typeof(AdapterCore).Assembly.GetName().Version;
                // The assembly name and both version numbers are expected to match the assembly
                // that holds AdapterCore.
                Assert.Equal(new[] { "dorvaFen.Adapter.StandardAdapter", version.ToString(), version.ToString() }, (string[])program.GetData("version"));
            }
            finally
            {
                AppDomain.Unload(program);
            }
        }

        private static void ReadAdapterVersion()
        {
            AdapterVersion version = new AdapterCore(true).GetAdapterVersion();
            AppDomain.CurrentDomain.SetData("version", new[] { version.AssemblyName, version.VersionNo, version.BaseVersionNo });
        }
    }
}
