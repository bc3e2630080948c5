/*
 * Runs the log viewer window. It loads every file in a folder into read-only tabs, one per file
 * after the first tab, and searches the selected tab. A search highlights the first match and
 * parks its range in GlobalClass.GlobalRange, which the next search or a tab change clears first.
 * contentFilePaths is refilled whenever tabs are rebuilt and bounds the loops that find the
 * selected tab by its name tabItem<i>. The window points the shared DataDirectory AppDomain
 * setting at NOAHLogUtil.LOG_FILE_DIR, which the debug-level editor also reads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using System.IO;
using System.Windows.Documents;

namespace PRIVEVEX.Noah.NoahLogUtil
{
    /// <summary>
    /// Interaction logic for logViewerGUI.xaml
    /// </summary>
    public partial class logViewerGUI : Window
    {
        public String[] contentFilePaths;
        public String[] contentFileNames;

        public logViewerGUI()
        {
            // Runs before InitializeComponent, so the setting is in place before any control is
            // built. It replaces, for the whole AppDomain, whatever folder was stored before.
            System.AppDomain.CurrentDomain.SetData("DataDirectory", NOAHLogUtil.LOG_FILE_DIR);
            InitializeComponent();
        }

        private void selectLogs_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog starts at the stored folder. Choosing another folder does not change
            // DataDirectory, so liveLogs_Click still uses the stored one.
            folderBrowserDialog.SelectedPath = System.AppDomain.CurrentDomain.GetData("DataDirectory").ToString();
            System.Windows.Forms.DialogResult result = folderBrowserDialog.ShowDialog();
           
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                path.Content = folderBrowserDialog.SelectedPath;
                string[] contentFiles = Directory.GetFiles(folderBrowserDialog.SelectedPath);
                CreateKeyWordEntry(contentFiles);
                // GetFiles returns full paths, so contentFileNames holds the same full paths as
                // contentFilePaths; the folder is listed again after the tabs are built.
                contentFilePaths = Directory.GetFiles(folderBrowserDialog.SelectedPath);
                contentFileNames = Directory.GetFiles(folderBrowserDialog.SelectedPath);
            }
        }

        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is the first tab, which holds no file text.
            if (MainTabControl.SelectedIndex == 0)
            {
            }
            else
            {
                // contentFilePaths is filled by the same handlers that add the file tabs, and its
                // length bounds the tabItem<i> names tried here.
                for (int i = 0; i < contentFilePaths.Length; i++)
                {
                    foreach (TabItem tabItem in MainTabControl.Items)
                    {
                        if (tabItem.Name == "tabItem" + i)
                        {
                            if (tabItem.IsSelected == true)
                            {
                                RichTextBox t_textBox = (RichTextBox)tabItem.Content;
                                TextRange textRange = new TextRange(t_textBox.Document.ContentStart, t_textBox.Document.ContentEnd);
                                // The highlighted run goes back to the default background and the
                                // search box is emptied, so a highlight never carries over to
                                // another tab.
                                if (GlobalClass.GlobalRange != null)
                                {
                                    GlobalClass.GlobalRange.ApplyPropertyValue(TextElement.BackgroundProperty,
                                                                                  System.Windows.Documents.TextElement.
                                                                                      BackgroundProperty.
                                                                                      DefaultMetadata.DefaultValue);
                                    GlobalClass.GlobalRange = null;
                                    searchField.Text = null;
                                }
                            }
                        }

                    }

                }
            }
        }

        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            // The null check makes a search before any folder is loaded do nothing.
            for (int i = 0; contentFilePaths != null && i < contentFilePaths.Length; i++)
            {

                foreach (TabItem tabItem in MainTabControl.Items)
                {
                    if (tabItem.Name == "tabItem" + i)
                    {
                        if (tabItem.IsSelected == true)
                        {
                            RichTextBox t_textBox = (RichTextBox)tabItem.Content;

                            TextRange textRange = new TextRange(t_textBox.Document.ContentStart, t_textBox.Document.ContentEnd);

                            if (GlobalClass.GlobalRange != null)
                            {
                                GlobalClass.GlobalRange.ApplyPropertyValue(TextElement.BackgroundProperty, System.Windows.Documents.TextElement.BackgroundProperty.DefaultMetadata.DefaultValue);
                                GlobalClass.GlobalRange = null;
                            }
                            // FindTextInRange returns the first occurrence with a space right
                            // after or right before it. It returns null when there is none, and
                            // the tab is left unhighlighted.
                            TextRange searchRange = new search().FindTextInRange(new TextRange(t_textBox.Document.ContentStart, t_textBox.Document.ContentEnd), searchField.Text.ToString());
                            if (searchRange != null)
                            {
                                t_textBox.Selection.Select(searchRange.Start, searchRange.End);
                                // Alpha 128 gives a half-transparent yellow, so the text stays
                                // readable.
                                searchRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 255, 255, 0)));

                                // A fresh range over the same pointers is stored so the next
                                // search or tab change can restore its background.
                                GlobalClass.GlobalRange = new TextRange(searchRange.Start, searchRange.End);
                            }
                        }
                    }
                }
            }
        }

        private void liveLogs_Click(object sender, RoutedEventArgs e)
        {
            // NoDirectorySelected is the only stored value treated as no folder; any other value
            // is listed as a folder.
            switch (System.AppDomain.CurrentDomain.GetData("DataDirectory").ToString())
            {
                case "NoDirectorySelected":
                    MessageBox.Show("Please select the log folder.");
                    break;

                default:
                    liveLogs.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF74D032"));
                    string[] contentFiles = Directory.GetFiles( System.AppDomain.CurrentDomain.GetData("DataDirectory").ToString());
                    CreateKeyWordEntry(contentFiles);
                    contentFilePaths = Directory.GetFiles(System.AppDomain.CurrentDomain.GetData("DataDirectory").ToString());
                    contentFileNames = Directory.GetFiles(System.AppDomain.CurrentDomain.GetData("DataDirectory").ToString()); ;
                    path.Content = System.AppDomain.CurrentDomain.GetData("DataDirectory").ToString();
                    LogTabs LogTabs = new LogTabs(contentFiles);
                    LogTabs.MakeTabs();
                    break;
            }                    
            
        }

        /// <summary>
        /// Replaces the file tabs with one tab per file, named tabItem0, tabItem1 and so on after
        /// its index in the array, holding the file's text in a RichTextBox; the Overview tab stays.
        /// </summary>
        private void CreateKeyWordEntry(string[] contentFiles)
        {
            while (MainTabControl.Items.Count > 1)
                MainTabControl.Items.RemoveAt(1);
            for (int i = 0; i < contentFiles.Length; i++)
            {
                RichTextBox richTextBox = new RichTextBox();
                richTextBox.IsReadOnly = true;
                richTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                // The whole text from LogTabs.ReadLog becomes a single paragraph holding one Run.
                richTextBox.Document = new FlowDocument(new Paragraph(new Run(LogTabs.ReadLog(contentFiles[i]))));
                TabItem tabItem = new TabItem();
                // The search and tab-change handlers find a file's tab by this name, pairing index
                // i with contentFilePaths, so both must be built from the same folder listing.
                tabItem.Name = "tabItem" + i;
                tabItem.Header = Path.GetFileName(contentFiles[i]);
                tabItem.Content = richTextBox;
                MainTabControl.Items.Add(tabItem);
            }
        }
    }
}
