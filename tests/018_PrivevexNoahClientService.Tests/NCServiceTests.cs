/*
 * Tests NCService's console mode, single-instance rule, power and session events, and stopping.
 * Console mode runs through the assembly's entry point with the console input replaced by
 * ReturnKey. The other tests call the protected handlers through TestService. Every test reads the
 * engine through Global.g_Root, and the tests expect it to be null again after a stop.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Privevex.Noah.ClientCore;
using Xunit;

namespace Privevex.Noah.ClientService.Tests
{
    /// <summary>
    /// One class, so the tests never share the engine's process-wide root at the same time.
    /// </summary>
    public class NCServiceTests
    {
        /// <summary>
        /// Exposes the protected service handlers so the tests can call them directly.
        /// </summary>
        private class TestService : NCService
        {
            public void Start() { OnStart(new[] { "-console" }); }
            public void Stop() { OnStop(); }
            public void Power(PowerBroadcastStatus status) { OnPowerEvent(status); }
            public void Session(SessionChangeReason reason)
            {
                // SessionChangeDescription has no public constructor, so a non-public one is
                // called with the reason and session id 1.
                OnSessionChange((SessionChangeDescription)Activator.CreateInstance(typeof(SessionChangeDescription),
                    BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { reason, 1 }, null));
            }
        }

        /// <summary>
        /// Stands for the console's input: notes the engine's state when the program waits for Return.
        /// </summary>
        private class ReturnKey : StringReader
        {
            public ClientRoot Root;
            public bool PingTimerEnabled;
            public ReturnKey() : base("") { }
            /// <summary>
            /// The program calls this when it waits for Return, so the engine's state is captured
            /// while it runs. Returning an empty line lets the program go on and shut down.
            /// </summary>
            public override string ReadLine()
            {
                Root = Global.g_Root;
                PingTimerEnabled = Root != null && Root.PingTimerEnabled;
                return "";
            }
        }

        /// <summary>
        /// Runs the service program's Main and returns its integer exit code.
        /// </summary>
        private static int RunMain(params string[] args)
        {
            return (int)typeof(NCService).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void ConsoleMode_RunsTheEngineUntilReturn()
        {
            ReturnKey input = new ReturnKey();
            TextReader stdin = Console.In;
            Console.SetIn(input);
            try
            {
                Assert.Equal(0, RunMain("-console"));
            }
            finally
            {
                Console.SetIn(stdin);
            }

            // The engine existed and its ping timer ran while the program waited. Afterwards the
            // global root is cleared and the timer is stopped.
            Assert.NotNull(input.Root);
            Assert.True(input.PingTimerEnabled);
            Assert.Null(Global.g_Root);
            Assert.False(input.Root.PingTimerEnabled);
        }

        [Fact]
        public void SecondInstance_EndsWith1WhileTheMutexIsHeld()
        {
            // `held` signals that the mutex has been taken, and `done` tells the holder to let it
            // go.
            ManualResetEvent held = new ManualResetEvent(false), done = new ManualResetEvent(false);
            // A separate thread holds the mutex because a Mutex can be acquired again by the
            // thread that owns it, so holding it on the test thread would not block RunMain.
            Thread holder = new Thread(() =>
            {
                bool createdNew;
                Mutex mutex = Program.MutexSessionIndepend(true, "29D744F7-D7A6-4083-A6B4-727A9F700A17", out createdNew);
                held.Set();
                done.WaitOne();
                mutex.ReleaseMutex();
                mutex.Close();
            });
            holder.Start();
            held.WaitOne();
            try
            {
                // A second instance ends with exit code 1 and never creates the engine.
                Assert.Equal(1, RunMain("-console"));
                Assert.Null(Global.g_Root);
            }
            finally
            {
                // Lets the holder release the mutex even if an assertion fails, and Join waits
                // until it has done so.
                done.Set();
                holder.Join();
            }
        }

        [Fact]
        public void PowerEvents_StandbyOnSuspendAndOneResumeOnWake()
        {
            TestService service = new TestService();
            service.Start();
            ClientRoot root = Global.g_Root;
            try
            {
                // A wake with no suspend before it leaves the engine alone.
                DateTime lastPing = root.LastPing;
                service.Power(PowerBroadcastStatus.ResumeAutomatic);
                // An unchanged LastPing shows that no resume took place.
                Assert.Equal(lastPing, root.LastPing);

                service.Power(PowerBroadcastStatus.Suspend);
                Assert.True(root.IsStandby);
                Assert.False(root.PingTimerEnabled);

                // Taken before the wake, so any ping made while resuming is at or after this time.
                DateTime woke = DateTime.Now;
                service.Power(PowerBroadcastStatus.ResumeSuspend);
                Assert.False(root.IsStandby);
                Assert.True(root.PingTimerEnabled);
                Assert.True(root.LastPing >= woke);

                // The second notification of the same wake does not resume again.
                lastPing = root.LastPing;
                // The pause gives a repeated resume time to produce a later, detectable LastPing.
                Thread.Sleep(20);
                service.Power(PowerBroadcastStatus.ResumeAutomatic);
                Assert.Equal(lastPing, root.LastPing);
            }
            finally
            {
                service.Stop();
            }
            // Stopping clears the process-wide root.
            Assert.Null(Global.g_Root);
        }

        [Fact]
        public void SessionChange_OnlyLogoffClearsPatientAndUser()
        {
            TestService service = new TestService();
            service.Start();
            ClientRoot root = Global.g_Root;
            try
            {
                // Locking keeps the current patient and user; only logging off resets both to 0.
                root.CurrentPatientID = 12;
                root.CurrentUserID = 3;

                service.Session(SessionChangeReason.SessionLock);
                Assert.Equal(12, root.CurrentPatientID);
                Assert.Equal(3, root.CurrentUserID);

                service.Session(SessionChangeReason.SessionLogoff);
                Assert.Equal(0, root.CurrentPatientID);
                Assert.Equal(0, root.CurrentUserID);
            }
            finally
            {
                service.Stop();
            }
        }

        [Fact]
        public void StopWithoutStart_IsLoggedNotThrown()
        {
            // Stopping a service that never started must not throw: the test passes just by
            // returning.
            new TestService().Stop();
        }
    }
}
