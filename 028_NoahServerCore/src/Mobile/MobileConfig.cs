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
    }

    public void StartInActivityTimer()
    {
    }

    public void StartInActivityTimerFctEntry()
    {
    }

    private void StartInActivityTime2()
    {
    }


    private static void InActivityTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
    }
  }
}
