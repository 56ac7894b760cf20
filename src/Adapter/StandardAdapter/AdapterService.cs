/*
 * Service implementation hosted as one shared instance. On top of AdapterCore, it runs a one-shot
 * ping timer that fires three seconds after construction and then every ten minutes. Each tick
 * pings entities not yet pinged successfully, then version-audits the newly pinged ones.
 */
using System;
using System.Linq;
using System.Threading;
using Dorvafen.ScriptExchange.DataContracts;
using Dorvafen.ScriptExchangeAdapter;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Comms;
using dorvaFen.Adapter.StandardAdapter.Helpers;
using System.ServiceModel;
using dorvaFen.Adapter.Common.Interfaces;

namespace dorvaFen.Adapter.StandardAdapter
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AdapterService : AdapterCore
    {
        private System.Timers.Timer _pingTimer;
        private Boolean _isFirstCall;
    
        public AdapterService()
            : base(false)
        {
            _isFirstCall = true;
            _pingTimer = new System.Timers.Timer();
            // AutoReset is off, so each elapse fires once and the handler re-enables the timer
            // after its work.
            _pingTimer.AutoReset = false;
            _pingTimer.Interval = 3000;
            _pingTimer.Elapsed += new System.Timers.ElapsedEventHandler(PingTimer_Elapsed);
            _pingTimer.Enabled = true;
        }

        private void PingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            timer.Enabled = false;

            // The ping must come first because the audit only covers entities whose Pinged flag is
            // set.
            DoPing(false);
            DoAdapterVersionAudit();

            if (_isFirstCall)
            {
                _isFirstCall = false;
                // Only the first tick uses the 3000 ms start-up delay; after it the interval
                // becomes 600000 ms.
                timer.Interval = 600*1000; //every 10 minutes after first call
            }

            timer.Enabled = true;
        }
    }
}
