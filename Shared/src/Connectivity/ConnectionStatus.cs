using System;

namespace Shared.Connectivity
{
    /// <summary>
    /// The connection status class holds the results of a connectivity assessment.
    /// Millisecond numbers represent measured latencies in getting through to those
    /// targets, but these are only accurate when they are equal or greater than zero.
    /// A value of -1 indicates that the measurement failed.
    /// 
    /// There are three measurements:
    /// 
    /// The Internet, which is meant to measure raw internet connectivity (is the users
    /// device actually connected to the Internet).
    /// 
    /// MOBI, which checks if the master controller is up (it should always be up and serving).
    /// 
    /// The service, which checks if the service we want to immediately connect to is
    /// up and serving.  HasConnection reflects this measurement.
    ///
    /// </summary>
    public class ConnectionStatus
    {
        public DateTime AssessmentTime { get; private set; } //The time that this was populated, and it can be assumed the assessment was performed up until that point.

        private bool isDisabled; //If this device has been officially disabled, this is set to true.
        private bool updateConfiguration; //If the device is too far out of date, this is set to true.
        private double timeToInternet = -1;
        private double timeToMobi = -1;
        private double timeToService = -1;

        /// <summary>
        /// Used when no assessment ran. MaxValue latencies count as connected, yet IsSlow is true
        /// for any finite limit. AssessmentTime stays DateTime.MinValue.
        /// </summary>
        public ConnectionStatus()
        {
            timeToInternet = double.MaxValue;
            timeToMobi = double.MaxValue;
            timeToService = double.MaxValue;
        }

        public ConnectionStatus(double toInternet, double toMobi, double toService, bool disabled, bool updateConfiguration)
        {
            timeToInternet = toInternet;
            timeToMobi = toMobi;
            timeToService = toService;
            this.isDisabled = disabled;
            this.updateConfiguration = updateConfiguration;
            // Stamped at construction, so the age checked in ConnectionV2 runs from when this
            // object was built after pinging.
            AssessmentTime = DateTime.Now;
        }

        public double MillisToInternet { get { return timeToInternet; } }
        public double MillisToMobi { get { return timeToMobi; } }
        public double MillisToService { get { return timeToService; } }
        /// <summary>
        /// Zero counts as reachable. Only negative values mean the measurement failed.
        /// </summary>
        public bool HasInternetConnection { get { if (MillisToInternet >= 0) return true; else return false; } }
        public bool HasMOBIConnection { get { if (MillisToMobi >= 0) return true; else return false; } }
        public bool HasServiceConnection { get { if (MillisToService >= 0) return true; else return false; } }

        public bool HasConnection { get { return HasServiceConnection; } }
        public bool IsDisabled { get { return isDisabled; } }
        public bool UpdateConfiguration { get { return updateConfiguration; } }

        /// <summary>
        /// True if any latency exceeds maxLatency. Failed (-1) measurements never count as slow,
        /// e.g. service at -1 with a limit of 500 gives false.
        /// </summary>
        public bool IsSlow(double maxLatency)
        {
            if (MillisToInternet > maxLatency) return true;
            if (MillisToMobi > maxLatency) return true;
            if (MillisToService > maxLatency) return true;
            return false;
        }
    }
}
