/*
 * Wraps a Stopwatch and converts its elapsed ticks to microseconds and nanoseconds using
 * Stopwatch.Frequency. The static Instance exists from type initialization, so all its users share
 * one timer, while separately constructed objects time independently.
 */
using System;
using System.Diagnostics;

namespace FIX.Common
{
    public class StopWatchInterface
    {
        public StopWatchInterface()
        {
            _watch = new Stopwatch();
        }
        static StopWatchInterface m_Instance = new StopWatchInterface();
        
        public static StopWatchInterface Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new StopWatchInterface();
                }
                return m_Instance;
            }
        }
        private Stopwatch _watch;

        public void Start()
        {
            // Resetting first makes each Start measure from zero instead of resuming the previous
            // interval.
            _watch.Reset();
            _watch.Start();
        }
        public void Stop()
        {
            _watch.Stop();
        }

        public void Reset()
        {
            _watch.Reset();
        }

        private long m_MicroSeconds;

        public long MicroSecond
        {
            get
            {
                // E.g. Frequency 10,000,000 and 2,500 ticks give 250 microseconds; the cast drops
                // any fraction.
                m_MicroSeconds = (long)(_watch.ElapsedTicks * (1000000.0 / System.Diagnostics.Stopwatch.Frequency));
                return m_MicroSeconds;
            }
        }
        private long m_NanoSeconds;

        public long NanoSeconds
        {
            get
            {
                try
                {
                    // The same 2,500 ticks give 250,000 nanoseconds; the resolution is still one
                    // tick.
                    m_NanoSeconds = (long)(_watch.ElapsedTicks * (1000000000.0 / System.Diagnostics.Stopwatch.Frequency));
                }
                catch (Exception)
                {
                    m_NanoSeconds = 0;
                }
                return m_NanoSeconds;
            }
        }
    }
}
