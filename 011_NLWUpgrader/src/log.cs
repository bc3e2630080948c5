/*
 * Appends timestamped lines to one log file under the common application data folder, which the
 * static constructor creates before any write. Each public method puts a GetNow header in front of
 * its text and passes the line to WriteLn, which opens, appends and closes the file under one
 * shared lock so that lines from different threads don't mix. Only DebugFormat is gated by
 * IsDebugEnabled.
 */
using System;
using System.IO;
using System.Threading;

namespace NLWUpgrader
{
	static class log
	{
		static public bool IsDebugEnabled = true;

		enum LEVEL
		{
			DEBUG,
			ERROR,
			WARNING,
		};

		private static readonly object lockObj = new object();
		static string     filePath;
		static LEVEL      level;
		static string     logFolder;

		static log()
		{
			try
			{
				logFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
							+ @"\Privevex\"
							+ @"Noah\"
							+ @"Logs\";
				filePath = logFolder + "NoahlinkWirelessUpgrader.log";

				if (!File.Exists(filePath))
				{
					Directory.CreateDirectory(logFolder);
					using (StreamWriter sw = File.CreateText(filePath))
					{
						sw.Write("");
					}
				}
			}
			catch (Exception e)
            {
				// If building the folder or file fails, logging switches to a fixed path at the
				// drive root, and the exception becomes the first line written there.
				filePath = @"c:\NoahlinkWirelessUpgrader.log";
				WriteLn(e.ToString() ?? "");
			}

			level     = LEVEL.DEBUG;
		}

		static string GetNow()
		{
			DateTime now = DateTime.UtcNow;
			// Builds the header as UTC date and time, then the level and the managed thread id;
			// every field except year and milliseconds is zero-padded, so 09:05:03 plus 7 ms reads
			// 09:05:03,7.
			string head = string.Format( "{0}-{1}-{2} {3}:{4}:{5},{6} {7}  [{8}] ",
									now.Year,
									now.Month.ToString("00"),
									now.Day.ToString("00"),
									now.Hour.ToString("00"),
									now.Minute.ToString("00"),
									now.Second.ToString("00"),
									now.Millisecond,
									level,
									Thread.CurrentThread.ManagedThreadId );
			return head;
		}

		public static void DebugFormat(string format, params object[] args)
		{
			if (!IsDebugEnabled) return;

			string message = GetNow() + string.Format(format, args);
			WriteLn(message);
		}

		public static void ErrorFormat(string format, params object[] args)
		{
			string message = GetNow() + string.Format(format, args);
			WriteLn(message);
		}

		public static void Error(string format, Exception exp)
		{
			string message = GetNow() + format + " " + exp.ToString();
			WriteLn(message);
		}

		static void WriteLn(string message)
		{
			lock ( lockObj )
			{
				// Append mode reopens the file for each message, so no handle stays open between
				// writes.
				using (StreamWriter sw = new StreamWriter(filePath, true))
				{
					sw.WriteLine(message);
					sw.Close();
				}
			}
		}
	}
}
