using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PRIVEVEX.Noah.NoahLogUtil
{
    class search
    {
        /// <summary>
        /// Always returns true, whether or not the text was found.
        /// </summary>
        public bool DoSearch(System.Windows.Controls.RichTextBox richTextBox, string searchText, bool searchNext)
        {
            TextRange searchRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);




            TextRange textRange = new search().FindTextInRange(new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd), searchText);


            if (textRange != null)
            {
                richTextBox.Selection.Select(textRange.Start, textRange.End);


                textRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 255, 255, 0)));




                GlobalClass.GlobalRange = new TextRange(textRange.Start, textRange.End);
            }
            return true;
        }
        /// <summary>
        /// Returns the first exact, case-sensitive match that is preceded or followed by a space,
        /// or null when there is none.
        /// </summary>
        public TextRange FindTextInRange(TextRange searchRange, string searchText)
        {

            TextRange foundTextRange = null;
            // Search the first occurrence of the search text within the search range. 
            for (int offset = 0; offset <= searchRange.Text.Length - searchText.Length; offset++)
            {



                // CompareTo is culture-sensitive, so only a result of zero counts as a match.
                int compare = searchText.CompareTo(searchRange.Text.Substring(offset, searchText.Length));
                if (compare == 0)
                    if (searchRange.Text.Substring(offset + searchText.Length, 1) == " " || searchRange.Text.Substring(offset, 1) == " ")
                    {
                        // A match is found. 
                        // Convert the text offset into the corresponding text pointer offsets and select the found text. 
                        TextPointer start = searchRange.Start.GetPositionAtOffset(offset, LogicalDirection.Forward);
                        // Text offsets are reused as pointer offsets; this is only exact when the
                        // range has no element boundaries between characters.
                        TextPointer end = start.GetPositionAtOffset(searchText.Length, LogicalDirection.Forward);
                        foundTextRange = new TextRange(start, end);
                        break;

                    }

            }

            return foundTextRange;
        }
    }
}
