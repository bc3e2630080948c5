using System;
using System.Collections.Generic;
using NoahServerPublic.Model;
using System.Threading;

namespace NoahServerCore.Mobile
{
  internal class MobileConfig
  {
    /// <summary>
    /// Returns the list itself rather than a copy, so callers can change its contents. readonly on
    /// the field only fixes the reference.
    /// </summary>
    public List<int> httpsPorts
    {
      get { return _httpsPorts; }
    }
    private readonly List<int> _httpsPorts;
    /// <summary>
    /// The timer and its settings are static, so they are shared by every caller regardless of the
    /// instance used.
    /// </summary>
    private static System.Timers.Timer _InActivityTimer = null;
    private static double InActivityTime = 0;
    private static object InactivityTimerLock = new object();
    private static DateTime LastCallOfStartActivityTimer = DateTime.MinValue;

    /// <summary>
    /// volatile so the outer null check in Instance never sees a reference to an object whose
    /// construction another thread has not finished.
    /// </summary>
    private static volatile MobileConfig instance;
    private static readonly object MobileConfigLock = new object();
    internal static MobileConfig Instance
    {
      get
      {
        if (instance == null)
        {
          // The lock is taken only while no instance exists yet. The inner check stops two threads
          // that both passed the outer check from each creating an instance.
          lock (MobileConfigLock)
          {
            if (instance == null)
              instance = new MobileConfig();
          }
        }
        return instance;
      }
    }
    /// <summary>
    /// Private so that Instance is the only way to obtain an object, which keeps a single
    /// MobileConfig per AppDomain.
    /// </summary>
    private MobileConfig()
    {
      _httpsPorts = new List<int>();
    }

    /// <summary>
    /// Whether a service app user is connected: the inactivity timer runs (started at its connect,
    /// restarted at each call) and has not elapsed. Without a time to live (ServiceAppUserTTLMinutes
    /// 0) a user stays connected.
    /// </summary>
    internal bool IsActive
    {
      get
      {
        lock (InactivityTimerLock)
          return CoreUtil.ServerSettings.Instance.ServiceAppUserTTLMinutes <= 0 || _InActivityTimer != null;
      }
    }

    /// <summary>
    /// A service app user connected: the timer (re)starts with the user's time to live
    /// (ServiceAppUserTTLMinutes; none when 0).
    /// </summary>
    public void StartInActivityTimer()
    {
      lock (InactivityTimerLock)
      {
        InActivityTime = CoreUtil.ServerSettings.Instance.ServiceAppUserTTLMinutes * 60000.0;
        if (InActivityTime <= 0)
          return;
        if (_InActivityTimer == null)
        {
          _InActivityTimer = new System.Timers.Timer { AutoReset = false };
          _InActivityTimer.Elapsed += InActivityTimer_Elapsed;
        }
        _InActivityTimer.Interval = InActivityTime;
        StartInActivityTime2();
      }
    }

    /// <summary>
    /// Called at the entry of each call of a connected user: restarts the running timer, at most
    /// once a second.
    /// </summary>
    public void StartInActivityTimerFctEntry()
    {
      lock (InactivityTimerLock)
      {
        if (_InActivityTimer == null || (DateTime.UtcNow - LastCallOfStartActivityTimer).TotalMilliseconds < 1000)
          return;
        StartInActivityTime2();
      }
    }

    private void StartInActivityTime2()
    {
      _InActivityTimer.Stop();
      _InActivityTimer.Start();
      LastCallOfStartActivityTimer = DateTime.UtcNow;
    }


    /// <summary>
    /// The user made no call for its time to live: it is no longer connected.
    /// </summary>
    private static void InActivityTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      lock (InactivityTimerLock)
      {
        if (_InActivityTimer == null || _InActivityTimer != sender)
          return;
        _InActivityTimer.Dispose();
        _InActivityTimer = null;
      }
      NoahServerLib.NoahLogger.log.InfoFormat("MobileConfig: no call of the service app user for {0} ms, it is disconnected", InActivityTime);
    }
  }
}
