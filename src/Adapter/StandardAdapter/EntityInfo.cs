/*
 * Holds one entity's adapter, its ping and audit flags, and a rolling window of send timings. The
 * keep-alive timer calls ManageConnection on each entity. When the average send time is over the
 * limit, the connection is reset after a long idle spell. Otherwise a ping is sent once the entity
 * has been quiet for the keep-alive interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dorvaFen.Adapter.Comms;
using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;

namespace dorvaFen.Adapter.StandardAdapter
{
    class EntityInfo
    {
        /// <summary>
        /// Holds at most the five most recent send durations in milliseconds; the oldest is dropped
        /// first.
        /// </summary>
        Queue<double> _timings = new Queue<double>();
        public EntityInfo()
        {
            this.LastMessage = DateTime.MinValue;
            this.LastPinged = DateTime.MinValue;
        }

        public string EntityId { get; set; }
        public string HealthIdCode { get; set; }

        public DirectAdapter Adapter { get; set; }

        public DateTime LastMessage { get; private set; }
        public DateTime LastPinged { get; set; }

        public bool IsDefault { get; set; }

        public bool Pinged { get; set; }
        public bool VersionAudited { get; set; }

        /// <summary>
        /// Called only after a send. Pings do not add timings, so the average changes only through
        /// sends or the clear after a reset.
        /// </summary>
        public void RecordActivity(TimeSpan ts)
        {
            this.LastMessage = DateTime.Now;
            if (_timings.Count >= 5)
            {
                _timings.Dequeue();
            }
            _timings.Enqueue(ts.TotalMilliseconds);
        }

        public DateTime LastActivity
        {
            get
            {
                // The more recent of the last send and the last ping, used as the idle reference
                // for keep-alive decisions.
                return this.LastMessage>this.LastPinged ? this.LastMessage : this.LastPinged;
            }
        }

        public double GetAverageTimings()
        {
            if (_timings.Count == 0)
            {
                return 0.0;
            }
            else
            {
                // A plain mean over the window; for example, 100, 200 and 300 ms give 200. With no
                // timings it returns 0.
                return _timings.Sum()/_timings.Count;
            }
        }

        public void ManageConnection()
        {
            int ConnectionPersistenceInMinutes = AdapterConfigLoader.ConnectionPersistenceInMinutes;
            int ConnectionKeepAliveIntervalInSeconds = AdapterConfigLoader.ConnectionKeepAliveIntervalInSeconds;

            double ConnectionResponseLimitInMSeconds = AdapterConfigLoader.ConnectionResponseLimitInMSeconds;
            
            double averageTiming = this.GetAverageTimings();

            // When timings are over the limit, no ping is sent. The connection is reset only once
            // the idle time exceeds the persistence minutes; otherwise the code just logs that the
            // ping is delayed.
            if (averageTiming > ConnectionResponseLimitInMSeconds)
            {
                //timings are bad
                if ((DateTime.Now - this.LastActivity).TotalMinutes > ConnectionPersistenceInMinutes)
                {
                    LogHelper.WriteInfo(string.Format("current timing is bad at {0}ms.  Last activity {1} mins ago.  Reseting connection", averageTiming, (DateTime.Now - this.LastActivity).TotalMinutes));
                    this.Adapter.ResetConnection();
                    // Clearing the timings brings the average back to 0, so later passes take the
                    // ping path until new sends push it over the limit.
                    _timings.Clear();
                }
                else if ((DateTime.Now - this.LastActivity).TotalSeconds > ConnectionKeepAliveIntervalInSeconds)
                {
                    LogHelper.WriteInfo(string.Format("Current timing is bad at {0}ms.  Delaying Ping", averageTiming));
                }
            }
            else
            {
                if ((DateTime.Now - this.LastActivity).TotalSeconds >= ConnectionKeepAliveIntervalInSeconds)
                {
                    //attempt ping

                    LogHelper.WriteInfo(string.Format("Attempting Re-Ping.  Current timing was {0}ms", averageTiming));
                    try
                    {
                        
                        this.Adapter.Ping();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteException(ex, "Exception attempting to Re-Ping...");
                    }
                    finally
                    {
                        // LastPinged is updated even when the ping throws, so a failing entity is
                        // retried only after another full keep-alive interval.
                        this.LastPinged = DateTime.Now;
                    }
                }
            }
        }
        
    }
}
