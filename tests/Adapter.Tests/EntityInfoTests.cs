/*
 * Exercises EntityInfo's upkeep of one sender's connection to the test gateway through a
 * DirectAdapter: keep-alive pings, the rolling average of call timings, and the reset of a slow
 * connection.
 */
using System;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Comms;
using dorvaFen.Adapter.StandardAdapter;
using Xunit;

namespace Adapter.Tests
{
    public class EntityInfoTests : AdapterTestBase
    {
        private readonly EntityInfo entity = new EntityInfo()
        {
            EntityId = "PRESCRIBER01",
            Adapter = new DirectAdapter("DorvafenGateway", new CertificateStore(), "PRESCRIBER01", "HIC001", true)
        };

        [Fact]
        public void KeepAlivePingsAnIdleSender()
        {
            Set("ConnectionKeepAliveIntervalInSeconds", "0");

            entity.ManageConnection();

            Assert.Equal(1, Gateway.Pings);
            Assert.True(entity.LastPinged > DateTime.Now.AddSeconds(-5));
        }

        [Fact]
        public void TheLatestFiveTimingsAreAveraged()
        {
            for (int ms = 1; ms <= 6; ms++)
            {
                entity.RecordActivity(TimeSpan.FromMilliseconds(ms));
            }

            // Only the last five of the six timings are kept, 2 to 6 ms, and their mean is 20 / 5
            // = 4.
            Assert.Equal(4.0, entity.GetAverageTimings());
        }

        [Fact]
        public void ASlowConnectionIsResetOnlyAfterLongIdleAndIsNeverPinged()
        {
            // A 10-second timing makes the connection slow, and even with a zero keep-alive
            // interval it is expected not to be pinged.
            entity.RecordActivity(TimeSpan.FromSeconds(10));
            Set("ConnectionKeepAliveIntervalInSeconds", "0");

            entity.ManageConnection();
            Assert.Equal(10000.0, entity.GetAverageTimings());

            // With persistence at zero minutes the slow connection has been idle long enough, so
            // it is reset and its timings clear to an average of 0.
            Set("ConnectionPersistenceInMinutes", "0");
            entity.ManageConnection();
            Assert.Equal(0.0, entity.GetAverageTimings());
            Assert.Equal(0, Gateway.Pings);
        }
    }
}
