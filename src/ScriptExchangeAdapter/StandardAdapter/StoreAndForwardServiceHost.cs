/*
 * Hosts the store-and-forward provider as a WCF service and, on a timer, asks it to forward stored
 * messages. The timer fires once per arming, and the tick handler rearms it after each round.
 * Rounds therefore do not overlap, and each waits a full interval after the previous one ends.
 */
namespace Dorvafen.ScriptExchangeAdapter.StandardAdapter
{
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceProcess;
    using System.Timers;
    using Dorvafen.ScriptExchange.DataContracts;

    public class StoreAndForwardServiceHost : ServiceBase
    {
        private System.Timers.Timer timer;
        private ServiceHost host;
        private IStoreAndForward service;
        private System.ComponentModel.IContainer components;

        public StoreAndForwardServiceHost()
        {
            timer = new System.Timers.Timer();
            AutoLog = true;
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            service = StoreAndForwardManager.Provider;
            // The host wraps the existing provider instance, and the empty base-address array
            // leaves endpoint addresses to configuration.
            host = new ServiceHost(service, new Uri[0]);
            host.Open();

            // An IntervalInSeconds of 30 gives 30000 milliseconds.
            timer.Interval = service.IntervalInSeconds * 1000;
            timer.AutoReset = false;
            // The handler is attached here and detached in OnStop, so stopping and restarting in
            // the same process does not attach it twice.
            timer.Elapsed += timer_Tick;
            timer.Enabled = true;
        }

        protected override void OnStop()
        {
            timer.Enabled = false;
            // A forwarding round still running turns the timer back on: with no handler, it forwards nothing.
            timer.Elapsed -= timer_Tick;
            if (host != null && host.State != CommunicationState.Closed) { 
                host.Close(); 
            }
            host = null;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                timer.Enabled = false;
                service.ForwardMessages();
            }
            finally
            {
                // Rearming in finally keeps forwarding going even when ForwardMessages throws.
                timer.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "Dorvafen Standard Adapter Store & Forward Service";
        }
    }
}
