/*
 * Process entry point. It sets up logging, creates the store-and-forward event log source if it
 * does not exist, and runs the adapter Windows service. When store-and-forward is enabled in
 * configuration, the store-and-forward service is run alongside it in the same process. Any
 * start-up exception is written to the event log and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using Dorvafen.ScriptExchange.DataContracts;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Common.Interfaces;
using Dorvafen.ScriptExchangeAdapter.StandardAdapter;

namespace dorvaFen.Adapter.StandardAdapter
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            try
            {
                LogHelper.Configure();

                // The same configuration flag decides whether the store-and-forward host is added
                // below.
                var usestoreandforward = AdapterConfigLoader.StoreAndForwardEnabled;
                LogHelper.WriteInfo("Store and forward setting is: " + usestoreandforward.ToString());

                //startup on windows service

                if (!EventLog.SourceExists("Dorvafen Standard Adapter Store and Forward Service"))
                {
                    EventLog.WriteEntry("Dorvafen Standard Adapter Service", "store and forward event source missing.  creating.", EventLogEntryType.Information);
                    // The entry announcing the creation is written under the adapter service
                    // source, because the new source does not exist yet when it is logged.
                    EventLog.CreateEventSource("Dorvafen Standard Adapter Store and Forward Service", "AppLog");
                }

                List<ServiceBase> services = new List<ServiceBase>() { new AdapterServiceHost() };
                if (usestoreandforward)
                {
                    services.Add(new StoreAndForwardServiceHost());
                }

                // Blocks while the service control manager runs every listed service in this
                // process.
                ServiceBase.Run(services.ToArray());
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Dorvafen Standard Adapter Service", ex.Message + " " + ex.StackTrace, EventLogEntryType.Error);
            }
        }
    }
}
