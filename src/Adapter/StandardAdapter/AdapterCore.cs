/*
 * Routes outbound gateway operations (ID generation, message sends and pings) to a per-entity
 * adapter, chosen by sender id or by the configured default entity. The constructor builds the
 * entity map from configuration and records the running assembly's version. Unless it runs in
 * store-and-forward mode, it may also start a keep-alive timer. A failed send is retried once on a
 * message security error; otherwise the message is either saved through the store-and-forward
 * service or reported with an error code. DoPing and DoAdapterVersionAudit share per-entity Pinged
 * and VersionAudited flags, so an entity is audited only after a successful ping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Timers;
using System.Xml;
using Dorvafen.ScriptExchangeAdapter;
using Dorvafen.ScriptExchange.DataContracts;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Comms;
using dorvaFen.Adapter.Comms.Helpers;
using dorvaFen.Adapter.StandardAdapter.Helpers;
using dorvaFen.Adapter.Common.Helpers;
using System.Reflection;
using dorvaFen.Adapter.Common.Interfaces;

namespace dorvaFen.Adapter.StandardAdapter
{
    public class AdapterCore : IScriptExchangeAdapterOutbound
    {
        /// <summary>
        /// Maps each configured entity id to its adapter and its connection state. It is filled
        /// once in the constructor, and every lookup, ping, audit and keep-alive pass reads from
        /// it.
        /// </summary>
        Dictionary<string, EntityInfo> _adapterStash = new Dictionary<string, EntityInfo>();
       
        AdapterVersion _currentVersion = null;
        ICertificateProvider _certStore;

        /// <summary>
        /// Created only when keep-alive is enabled, so it stays null in store-and-forward mode.
        /// </summary>
        System.Timers.Timer _connectionTimer;

        bool _keepAliveEnabled = false;

        const string DORVAFEN_ADAPTER_SERVICE = "dorvaFen Standard Adapter Service";

        public AdapterCore(bool storeAndForwardMode = false)
        {
            // Store-and-forward mode forces keep-alive off and never creates the connection timer.
            // Entity adapters are still built, with keep-alive disabled.
            if (storeAndForwardMode == true)
            {
                _keepAliveEnabled = false;
                InitialiseAdapterStash(_keepAliveEnabled);
                InitialiseAdapterVersion();
            }
            else
            {
                // The keep-alive setting is read before the entity map is built because each
                // adapter is constructed with it. The timer is created last because its handler
                // walks that map.
                _keepAliveEnabled = AdapterConfigLoader.ConnectionKeepAlive;
                InitialiseAdapterStash(_keepAliveEnabled);
                InitialiseAdapterVersion();
                InitialiseTimer();
            }
        }

		public string GenerateSCID()
		{
			try
			{
				// Throws if no entity is marked default, and that error is wrapped as E99018 like
				// any other failure.
				var defaultEntity = GetDefaultEntity();
				var scid = defaultEntity.Adapter.GenerateSCID();
				return scid;
			}
			catch (Exception ex)
			{
				throw ExceptionHelper.HandleException(ex, ErrorCodes.E99018, ErrorMessages.E99018, ServiceName.Gateway);
			}
		}

		public string GenerateSCIDWithSenderId(string senderid)
		{
			try
			{
				var entityInfo = GetEntityInfo(senderid);
				var scid = entityInfo.Adapter.GenerateSCID();
				return scid;
			}
			catch (Exception ex)
			{
				// The failure keeps code E99018 but uses the E99027 message text, formatted with
				// the sender id that was asked for.
				string msg = string.Format(ErrorMessages.E99027, senderid);
				throw ExceptionHelper.HandleException(ex, ErrorCodes.E99018, msg, ServiceName.Gateway);
			}
		}

        public DorvafenAdapterMessage SendDorvafenMessage(object message, string messagetype, Guid conversationid, string destinationid)
        {
            try
            {
                // Sends as the default entity. Any exception, including those already raised by
                // the inner call, is passed through HandleException again with E99022.
                EntityInfo info = GetDefaultEntity();
                return SendDorvafenMessageWithSenderId(message, messagetype, conversationid, info.EntityId, destinationid);
            }
            catch (Exception ex)
            {
                throw ExceptionHelper.HandleException(ex, ErrorCodes.E99022, ErrorMessages.E99022, ServiceName.Gateway);
            }
        }

        public DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, Guid conversationid, string senderid, string destinationid)
        {
            return this.SendDorvafenMessageWithSenderId(message, messagetype, conversationid, senderid, destinationid, false);
        }

        /// <summary>
        /// tryHarder is false on the first attempt and true on the single retry made after a
        /// message security exception. It also keeps the retry from writing a second debug copy of
        /// the message.
        /// </summary>
        private DorvafenAdapterMessage SendDorvafenMessageWithSenderId(object message, string messagetype, Guid conversationid, string senderid, string destinationid, bool tryHarder)
        {
            string scid = string.Empty;
			DorvafenAdapterMessage result = null;
			XmlDocument rawdata = null;
			string forstore = string.Empty;

			try
			{
				var entityInfo = GetEntityInfo(senderid);

				// A raw string or XmlDocument is kept for the debug log before assembly, so the
				// finally block still has content if AssembleMessage throws. Any other object type
				// leaves it empty until assembly succeeds.
				if (message.GetType() == typeof(string))
				{
					forstore = (string)message;
				}
				else if (message.GetType() == typeof(XmlDocument))
				{
					forstore = ((XmlDocument)message).OuterXml;
				}

				rawdata = MessageBuilder.AssembleMessage(message, messagetype);

				scid = MessageBuilder.ExtractSCID(rawdata);

				// Once assembly succeeds, the debug copy is replaced with the assembled XML, which
				// is also the document that is sent and stored.
				forstore = rawdata.OuterXml;

				// If the entity has no adapter, nothing is sent and the method returns null.
				if (entityInfo.Adapter != null)
				{
					using (TimingHelper time = new TimingHelper())
					{
                        result = entityInfo.Adapter.SendDorvafenMessage(rawdata, messagetype, conversationid, destinationid);
                        var elapsed = time.Result;
                        // The call's elapsed time feeds the entity's rolling average, which
                        // ManageConnection later compares against the configured response limit.
                        entityInfo.RecordActivity(elapsed);
						LogHelper.WriteTiming("SendDorvafenMessageWithSenderId", messagetype + "|" + senderid + "|" + scid, elapsed);
					}
				}

				return result;
			}
            catch (System.ServiceModel.Security.MessageSecurityException msEx)
            {
                if (tryHarder == false)
                {
                    LogHelper.WriteInfo("MessageSecurityException detected.  Retrying " + messagetype + " " + senderid + " " + scid);
                    // A message security exception on the first attempt repeats the whole send
                    // once with tryHarder set, and returns whatever that retry returns.
                    result = SendDorvafenMessageWithSenderId(message, messagetype, conversationid, senderid, destinationid, true);
                }
                else
                {
                    // A second security exception is rethrown as is. Because it is raised inside a
                    // catch block, it is not passed to the general handler below, so no
                    // store-and-forward happens.
                    LogHelper.WriteError("MessageSecurityException detected with tryHarder:true.  Aborting. " + messagetype + " " + senderid + " " + scid);
                    throw;
                }

                return result;
            }
            catch (Exception ex)
			{
				LogHelper.WriteException(ex, messagetype + "|" + senderid + "|" + scid);

				// Only go into store and forward mode if the message type is enabled for store and forward and the error 
				// is not a service fault other than E00001.
                string errorCode = ErrorCodes.E99016;
                // The exact type test means only a FaultException<ServiceFault> itself matches,
                // not a derived type. A service fault with any code other than E00001 is reported
                // as E99006 and the message is never stored.
                if ((ex.GetType() == typeof(System.ServiceModel.FaultException<ServiceFault>)
                    && ((FaultException<ServiceFault>)ex).Detail.Code != ErrorCodes.E00001))
                {
                    //if the service fault code is anything but E00001 then we know it is for sure
                    //a real service (or other) error and that it should not result in the creation
                    //of a store and forward fault.
                    throw ExceptionHelper.HandleException(ex, ErrorCodes.E99006, ErrorMessages.E99006, ServiceName.Gateway);
                }
                else if ((ex.GetType() == typeof(System.ServiceModel.FaultException<ServiceFault>)
                   && ((FaultException<ServiceFault>)ex).Detail.Code == ErrorCodes.E00001))
                {
                    //an E00001 fault is reported with its own code and the message is saved locally for later delivery.
                    errorCode = ErrorCodes.E00001;
                }

				// When store-and-forward applies, the error is E00001 for an E00001 fault and
				// E99016 for any other failure. The message is saved only if it was assembled.
				if (IsMessageTypeStoreandForward(messagetype))
                {
                    if (rawdata != null)
                    {
                        var msg = MessageBuilder.CreateAdapterMessage(rawdata.OuterXml, messagetype, conversationid, senderid, destinationid);
                        // If saving fails, that method's E99022 exception leaves this catch block
                        // instead of the E99016 or E00001 exception.
                        StoreDorvafenAdapterMessage(msg, messagetype, conversationid, destinationid);
                    }
                    throw ExceptionHelper.HandleException(ex, errorCode, ErrorMessages.E99016, ServiceName.Gateway);
                }
                else
                {
					// Message types excluded from store-and-forward, or any type when the feature
					// is off, are reported as E99033 without saving.
					throw ExceptionHelper.HandleException(ex, ErrorCodes.E99033, ErrorMessages.E99033, ServiceName.Gateway);
				}
			}
			finally
			{
                // Runs whether the send succeeded or failed. The file name joins type, SCID (empty
                // if extraction never ran) and conversation id, for example Rx_ABC_<guid>.xml.
                if (AdapterConfigLoader.MessageDebugEnabled && !tryHarder)
                {
					string loglocation = Path.Combine(AdapterConfigLoader.MessageDebugLocation, string.Format("{0}_{1}_{2}.xml", messagetype, scid, conversationid));

					LogHelper.LogIncomingMessage(forstore, loglocation);
				}
			}
		}

        public List<PingResult> Ping()
        {
            // Looking up the default entity happens outside the try in PingWithSenderId, so a
            // missing default surfaces as the plain exception rather than an E99030 error.
            return PingWithSenderId(GetDefaultEntity().EntityId);
        }

        public List<PingResult> PingWithSenderId(string senderId)
        {
            try
            {
                EntityInfo info = GetEntityInfo(senderId);
                return info.Adapter.Ping();
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("{0} The error occurred with the User Entity {1}. Details of the error are as follows: {2} {3}", ErrorMessages.E99030, senderId, ex.Message, ex.Source);
                // The original exception is not passed on; only its message and source are copied
                // into the E99030 text.
                throw ExceptionHelper.HandleException(ErrorCodes.E99030, errorMessage, ServiceName.Gateway);
            }
        }

        /// <summary>
        /// The constructor already sets the version, so rebuilding it here only happens if the
        /// field was cleared.
        /// </summary>
        public AdapterVersion GetAdapterVersion()
        {
            if (_currentVersion == null)
            {
                InitialiseAdapterVersion();
            }
            return _currentVersion;
        }

        #region Private Functions

        /// <summary>
        /// With repingAllProviders false, only entities whose last ping did not succeed are pinged.
        /// With true, every entity is pinged again.
        /// </summary>
        public void DoPing(bool repingAllProviders)
        {
            foreach (KeyValuePair<string, EntityInfo> entity in _adapterStash)
            {
                if (entity.Value.Pinged == false || repingAllProviders)
                {
                    List<PingResult> results = new List<PingResult>();
                    string message = string.Format("{0} The Ping occurred with the User Entity {1}", ErrorMessages.E99029, entity.Value.EntityId);
                    bool success = false;
                    try
                    {
                        // LastPinged is stamped before the call and again after it returns. A ping
                        // that throws still counts as recent activity for the keep-alive logic.
                        entity.Value.LastPinged = DateTime.Now;
                        using (TimingHelper time = new TimingHelper())
                        {
                            results = entity.Value.Adapter.Ping();
                            entity.Value.LastPinged = DateTime.Now;
                            success = IsPingSuccessful(results);
                            var elapsed = time.Result;
                            LogHelper.WriteTiming("Ping", entity.Value.EntityId + "|" + success.ToString(), elapsed);
                        }
                    
                        // Only a completed ping updates Pinged. If the call throws, the flag keeps
                        // its previous value, which means an entity re-pinged with
                        // repingAllProviders can stay true.
                        entity.Value.Pinged = success;
                    }
                    catch (Exception ex)
                    {
                        message = string.Format("{0} The error occurred with the User Entity {1}. Details of the error are as follows: {2} {3}", ErrorMessages.E99030, entity.Value.EntityId, ex.Message, ex.Source);
                        LogHelper.WriteException(ex, message);
                    }

                    //update event log
                    EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, message, (success ? EventLogEntryType.Information : EventLogEntryType.Error));

                    // Every attempted entity gets an event log entry, but the text log gets an
                    // info line only on success. Failures are logged there through the exception
                    // instead.
                    if (success)
                    {
                        LogHelper.WriteInfo(message);
                    }
                }
            }
        }

        /// <summary>
        /// Audits each entity that has been pinged successfully and not yet audited. A failed audit
        /// leaves VersionAudited false, so the next call retries it.
        /// </summary>
        public void DoAdapterVersionAudit()
        {
            foreach (KeyValuePair<string, EntityInfo> entity in _adapterStash)
            {
                if (entity.Value.Pinged && !entity.Value.VersionAudited)
                {
                    string message = string.Format("{0} with the User Entity {1}", ErrorMessages.E99031, entity.Value.EntityId);
                    try
                    {
                        using (TimingHelper time = new TimingHelper())
                        {
                            entity.Value.Adapter.AdapterVersionAudit(_currentVersion);
                            var elapsed = time.Result;
                            LogHelper.WriteTiming("AdapterVersionAudit", entity.Value.EntityId, elapsed);
                        }
                        entity.Value.VersionAudited = true;
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, message, EventLogEntryType.Information);
                    }
                    catch (Exception ex)
                    {
                        message = string.Format("{0} The error occurred with the User Entity {1}. Details of the error are as follows: {2} {3}", ErrorMessages.E99030, entity.Value.EntityId, ex.Message, ex.Source);
                        EventLog.WriteEntry(DORVAFEN_ADAPTER_SERVICE, message, EventLogEntryType.Warning);
                        LogHelper.WriteException(ex, message);
                    }
                }
            }
        }

        /// <summary>
        /// A ping counts as successful only when no result reports failure and at least two results
        /// came back. An empty list or a single successful result therefore returns false.
        /// </summary>
        private bool IsPingSuccessful(List<PingResult> results)
        {
            foreach (PingResult result in results)
            {
                if (!result.IsSuccessful)
                {
                    return false;
                }
            }
            if (results.Count < 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first default entity the dictionary enumeration yields. If none is marked
        /// default, it throws a plain Exception, which callers wrap with their own codes.
        /// </summary>
        private EntityInfo GetDefaultEntity()
        {
            foreach (KeyValuePair<string, EntityInfo> entity in _adapterStash)
            {
                if (entity.Value.IsDefault)
                {
                    return entity.Value;
                }
            }

            throw new Exception("no default entity found.  verify config has an default service provider configured");
        }

        /// <summary>
        /// Lookup uses the dictionary's default ordinal, case-sensitive string comparison. An
        /// unknown id raises an E99027 error that names the id.
        /// </summary>
        private EntityInfo GetEntityInfo(string entityId)
        {
            if (!_adapterStash.ContainsKey(entityId))
            {
                string detailMessage = string.Format(ErrorMessages.E99027, entityId);
                throw ExceptionHelper.HandleException(ErrorCodes.E99027, detailMessage, ServiceName.Gateway);
            }
            return _adapterStash[entityId];
        }

        private void InitialiseAdapterVersion()
        {
            _currentVersion = new AdapterVersion();
            Assembly assembly = Assembly.GetEntryAssembly();
            // Entry assembly can be null, in which case the version object is returned with its
            // fields unset.
            string fileVersion = assembly == null ? null : System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            if (assembly != null)
            {
                _currentVersion.AssemblyName = assembly.GetName().Name;
                // VersionNo prefers the file version and falls back to the assembly version when
                // the file version is empty. BaseVersionNo is always the assembly version.
                _currentVersion.VersionNo = string.IsNullOrEmpty(fileVersion) ? assembly.GetName().Version.ToString() : fileVersion;
                _currentVersion.BaseVersionNo = assembly.GetName().Version.ToString();
                _currentVersion.IsInherited = false;
            }
        }

        /// <summary>
        /// Builds one DirectAdapter per configured service provider, all sharing a single
        /// certificate store. Null entries are skipped.
        /// </summary>
        private void InitialiseAdapterStash(bool useKeepAlive)
        {
            ////establish adapters for all

            _certStore = new CertificateStore();

            var serviceProviders = AdapterConfigLoader.GetServiceProviderInformationSection().ValidServiceProviders;
            foreach (ServiceProviderInformation.ServiceProviderIdentityElement entity in serviceProviders)
            {
                if (entity != null)
                {
                    EntityInfo info = new EntityInfo();
                    info.Adapter = new DirectAdapter(AdapterConfigLoader.DorvafenGatewayBindingName, _certStore, entity.EntityID, entity.HealthIdentityCode, useKeepAlive);
                    info.EntityId = entity.EntityID;
                    info.HealthIdCode = entity.HealthIdentityCode;
                    info.IsDefault = entity.IsDefault;
                    info.Pinged = false;
                    info.VersionAudited = false;
                    // Assigning through the indexer means a repeated entity id replaces the
                    // earlier entry instead of throwing.
                    _adapterStash[info.EntityId] = info;
                }
            }
        }

        /// <summary>
        /// Opens a new store-and-forward client for each message and closes it after StoreMessage
        /// succeeds.
        /// </summary>
        private void StoreDorvafenAdapterMessage(DorvafenAdapterMessage message, string messageType, Guid conversationId, string destinationId)
        {
            ServiceClient<IStoreAndForward> serviceClient = null;
            try
            {
                serviceClient = new ServiceClient<IStoreAndForward>(AdapterConfigLoader.StoreAndForwardBindingName);
                serviceClient.Proxy.StoreMessage(message, messageType, conversationId.ToString(), destinationId);
                serviceClient.Close();
            }
            catch (Exception ex)
            {
                // On failure, the channel is aborted rather than closed, and only if a proxy was
                // created. The error is then rethrown as E99022.
                if (serviceClient!=null && serviceClient.Proxy != null)
                {
                    serviceClient.Abort();
                }
                LogHelper.WriteException(ex);
                throw ExceptionHelper.HandleException(ex, ErrorCodes.E99022, ErrorMessages.E99022, ServiceName.Gateway);
            }
        }

        /// <summary>
        /// Returns false whenever store-and-forward is disabled. Otherwise it returns true unless
        /// the message type is in the configured exception list.
        /// </summary>
        private bool IsMessageTypeStoreandForward(string messagetype)
        {
            //first - ensure store and forward is enabled
            if (!AdapterConfigLoader.StoreAndForwardEnabled)
                return false;

            //second - if the message type is in the exception list - manual intervention required
            var exceptions = AdapterConfigLoader.StoreAndForwardMessageTypeExceptions;
            // The type is trimmed and upper-cased before matching, so " rx " is checked as "RX".
            // Exception-list entries must therefore be stored in upper case to match.
            return !exceptions.Contains(messagetype.Trim().ToUpper());
        }

        private void InitialiseTimer()
        {
            if (_keepAliveEnabled)
            {
                this._connectionTimer = new System.Timers.Timer();
                // The configured interval is in seconds and is converted to the milliseconds the
                // timer expects, so 30 becomes 30000.
                this._connectionTimer.Interval = AdapterConfigLoader.ConnectionTimerIntervalInSeconds*1000;
                this._connectionTimer.Elapsed += new System.Timers.ElapsedEventHandler(ConnectionTimer_Elapsed);
                LogHelper.WriteInfo("Keep alive is enabled... setting up timer with interval of " + this._connectionTimer.Interval+"ms");
                this._connectionTimer.Start();
            }
        }

        /// <summary>
        /// Runs ManageConnection for every entity on each tick.
        /// </summary>
        private void ConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            if (timer == null)
            {
                return;
            }
            // The timer is stopped for the whole pass and restarted after it, so the next interval
            // is counted from the end of the pass rather than its start.
            timer.Stop();

            foreach (var item in _adapterStash)
            {
                EntityInfo info = null;
                try
                {
                    info = item.Value;
                    info.ManageConnection();
                }
                catch (Exception ex)
                {
                    // A failure for one entity is logged, and the loop goes on to the remaining
                    // entities.
                    LogHelper.WriteException(ex, "ManageConnection failed for " + (info == null ? "entityinfo is null?" : info.EntityId));
                }
            }
            timer.Start();

        }

        #endregion
    }
}
