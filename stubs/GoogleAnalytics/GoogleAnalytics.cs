// Stand-in for the Google Analytics SDK for WPF (not served by the package registry): only the
// members this program calls. It sends nothing.
using System;
using System.Collections.Generic;

namespace GoogleAnalytics
{
    public class Tracker
    {
        public string ScreenName { get; set; }

        public virtual void Send(IDictionary<string, string> hit)
        {
        }
    }

    public class SimpleTracker : Tracker
    {
    }

    /// <summary>
    /// Builds a hit: the fields it would send.
    /// </summary>
    public class HitBuilder
    {
        private readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        public static HitBuilder CreateScreenView()
        {
            HitBuilder builder = new HitBuilder();
            builder.fields["t"] = "screenview";
            return builder;
        }

        public static HitBuilder CreateCustomEvent(string category, string action, string label, long value = 0)
        {
            HitBuilder builder = new HitBuilder();
            builder.fields["t"] = "event";
            builder.fields["ec"] = category;
            builder.fields["ea"] = action;
            builder.fields["el"] = label;
            builder.fields["ev"] = value.ToString();
            return builder;
        }

        public IDictionary<string, string> Build()
        {
            return new Dictionary<string, string>(fields);
        }
    }
}

namespace GoogleAnalytics.WPF.Managed
{
    public class AnalyticsManager
    {
        private static readonly AnalyticsManager current = new AnalyticsManager();

        public static AnalyticsManager Current
        {
            get { return current; }
        }

        public TimeSpan DispatchPeriod { get; set; }

        public bool ReportUncaughtExceptions { get; set; }

        public bool AutoAppLifetimeMonitoring { get; set; }

        public PlatformTrackingInfo PlatformTrackingInfo { get; } = new PlatformTrackingInfo();

        public Tracker CreateTracker(string propertyId)
        {
            return new SimpleTracker();
        }
    }

    public class PlatformTrackingInfo
    {
        public void OnTracking()
        {
        }
    }
}
