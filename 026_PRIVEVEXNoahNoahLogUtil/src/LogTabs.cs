using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace PRIVEVEX.Noah.NoahLogUtil
{
    /// <summary>
    /// The live logs: a window with one tabWindow tab per log file. Each second a tab whose file
    /// has changed in length is read again and scrolled to its end, until the window is closed.
    /// </summary>
    class LogTabs
    {
        private string[] _logFiles;

        public LogTabs(string[] logFiles)
        {
            _logFiles = logFiles;
        }

        public void MakeTabs()
        {
            TabControl tabControl = new TabControl();
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);

            foreach (string logFile in _logFiles)
            {
                string file = logFile;
                tabWindow tab = new tabWindow();
                long length = -1;
                EventHandler refresh = delegate
                {
                    FileInfo info = new FileInfo(file);
                    if (!info.Exists || info.Length == length)
                        return;
                    length = info.Length;
                    tab.tabRichTextBox.Document = new FlowDocument(new Paragraph(new Run(ReadLog(file))));
                    tab.tabRichTextBox.ScrollToEnd();
                };
                refresh(null, EventArgs.Empty);
                timer.Tick += refresh;

                TabItem tabItem = new TabItem();
                tabItem.Header = Path.GetFileName(file);
                tabItem.Content = tab;
                tabControl.Items.Add(tabItem);
            }

            Window window = new Window();
            window.Title = "Live logs";
            window.Width = 900;
            window.Height = 600;
            window.Content = tabControl;
            window.Closed += delegate { timer.Stop(); };
            timer.Start();
            window.Show();
        }

        /// <summary>
        /// Reads the whole file, sharing it with a logger that still has it open.
        /// </summary>
        public static string ReadLog(string file)
        {
            using (StreamReader reader = new StreamReader(File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
