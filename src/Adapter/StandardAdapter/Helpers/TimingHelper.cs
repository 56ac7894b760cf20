using System;
using System.Diagnostics;

namespace dorvaFen.Adapter.StandardAdapter.Helpers
{
    /// <summary>
    /// Times the block it is used in.
    /// </summary>
    public class TimingHelper : IDisposable
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public TimeSpan Result
        {
            get { return _stopwatch.Elapsed; }
        }

        public void Dispose()
        {
            _stopwatch.Stop();
        }
    }
}
