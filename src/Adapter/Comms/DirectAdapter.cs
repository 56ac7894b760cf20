/*
 * Sends one sender's messages and pings to the gateway through InterfaceServiceClient, built from
 * a named binding with the sender's certificate. Call routes every gateway operation: with
 * keep-alive it reuses _keptClient under _lock and replaces it only once it is Faulted; without
 * keep-alive it opens, closes or aborts a client per call. SCIDs come from the health identity
 * code alone, without contacting the gateway.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter;
using Dorvafen.ScriptExchangeAdapter.StandardAdapter.DorvafenGateway;
using dorvaFen.Adapter.Common.Interfaces;

namespace dorvaFen.Adapter.Comms
{
    /// <summary>
    /// One sender's connection to the Dorvafen Gateway. With keep-alive one client stays open
    /// across calls; otherwise each call opens its own and closes it after. Errors propagate.
    /// </summary>
    public class DirectAdapter
    {
        private readonly string _bindingName;
        private readonly ICertificateProvider _certificateProvider;
        private readonly string _entityId;
        private readonly string _healthIdCode;
        private readonly bool _useKeepAlive;
        /// <summary>
        /// Guards only the creation and replacement of _keptClient. The gateway calls themselves
        /// run outside it.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Null until the first keep-alive call, and again after ResetConnection. It is used only
        /// when _useKeepAlive is true.
        /// </summary>
        private InterfaceServiceClient _keptClient;

        public DirectAdapter(string bindingName, ICertificateProvider certificateProvider, string entityId, string healthIdCode, bool useKeepAlive)
        {
            _bindingName = bindingName;
            _certificateProvider = certificateProvider;
            _entityId = entityId;
            _healthIdCode = healthIdCode;
            _useKeepAlive = useKeepAlive;
        }

        public string GenerateSCID()
        {
            // The health identity code followed by a GUID in 32 uppercase hex digits without
            // dashes. For example, code "ABC" gives a 35-character SCID starting "ABC".
            return _healthIdCode + Guid.NewGuid().ToString("N").ToUpper();
        }

        public DorvafenAdapterMessage SendDorvafenMessage(XmlDocument message, string messageType, Guid conversationId, string destinationId)
        {
            // The sender is always this adapter's entity id. A null or empty destinationId leaves
            // Destination unset in the header.
            DorvafenAdapterMessage request = MessageBuilder.CreateAdapterMessage(message.OuterXml, messageType, conversationId, _entityId, destinationId);
            return Call(client => client.ReceiveDorvafenMessage(request));
        }

        public List<PingResult> Ping()
        {
            return Call(client => client.Ping());
        }

        /// <summary>
        /// Tells the gateway which adapter version this sender runs; the message has no destination.
        /// </summary>
        public void AdapterVersionAudit(AdapterVersion version)
        {
            XmlDocument payload = MessageBuilder.AssembleMessage(version, "AdapterVersionAudit");
            // Each audit starts its own conversation with a fresh GUID.
            SendDorvafenMessage(payload, "AdapterVersionAudit", Guid.NewGuid(), null);
        }

        /// <summary>
        /// Drops the kept client, so the next call opens a new one.
        /// </summary>
        public void ResetConnection()
        {
            lock (_lock)
            {
                if (_keptClient != null)
                {
                    // Abort rather than Close, because this runs for faulted clients, on which
                    // Close would throw.
                    _keptClient.Abort();
                    _keptClient = null;
                }
            }
        }

        private T Call<T>(Func<InterfaceServiceClient, T> call)
        {
            // Keep-alive shares one client across calls and threads. The lock covers only checking
            // and creating it.
            if (_useKeepAlive)
            {
                lock (_lock)
                {
                    if (_keptClient != null && _keptClient.State == CommunicationState.Faulted)
                    {
                        // ResetConnection takes _lock again on the same thread. Monitor locks are
                        // re-entrant, so this does not deadlock.
                        ResetConnection();
                    }
                    if (_keptClient == null)
                    {
                        _keptClient = CreateClient();
                    }
                }
                // An exception here leaves the kept client in place. It is replaced on a later
                // call only if its state has become Faulted.
                return call(_keptClient);
            }

            InterfaceServiceClient client = CreateClient();
            try
            {
                T result = call(client);
                // Close happens only after a successful call, so a result is returned only once
                // the channel has shut down cleanly.
                client.Close();
                return result;
            }
            catch
            {
                // Any failure aborts the client before rethrowing, since a failed channel cannot
                // be closed gracefully.
                client.Abort();
                throw;
            }
        }

        private InterfaceServiceClient CreateClient()
        {
            InterfaceServiceClient client = new InterfaceServiceClient(_bindingName);
            // The certificate is looked up again for every new client. With no certificate found,
            // the binding's own configured credential is left in place.
            X509Certificate2 certificate = _certificateProvider.GetEntityCertificate(_entityId);
            if (certificate != null)
            {
                client.ClientCredentials.ClientCertificate.Certificate = certificate;
            }
            return client;
        }
    }
}
