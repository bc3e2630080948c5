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
                    if (searchRange.Text.Substring(offset + searchText.Length, 1) == " " || (offset > 0 && searchRange.Text.Substring(offset - 1, 1) == " "))
                    {
                        // A match is found. 
                        // Convert the text offset into the corresponding text pointer offsets and select the found text. 
                        TextPointer start = GetPointerAtTextOffset(searchRange.Start, offset);
                        // Text offsets are mapped to pointers by measuring the text before each
                        // insertion position, so element boundaries between characters are allowed.
                        TextPointer end = GetPointerAtTextOffset(searchRange.Start, offset + searchText.Length);
                        foundTextRange = new TextRange(start, end);
                        break;

                    }

            }

            return foundTextRange;
        }

        private static TextPointer GetPointerAtTextOffset(TextPointer rangeStart, int textOffset)
        {
            TextPointer pointer = rangeStart;
            while (pointer != null && new TextRange(rangeStart, pointer).Text.Length < textOffset)
                pointer = pointer.GetNextInsertionPosition(LogicalDirection.Forward);
            return pointer;
        }
    }
}
