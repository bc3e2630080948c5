using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Privevex.Noah.UI
{
    public partial class SortAdorner
    {
        private static readonly Geometry _AscGeometry;
        private static readonly Geometry _DescGeometry;

        private readonly Pen _Pen = new Pen(Brushes.Black, 1);

        /// <summary>
        /// Adorns the column header element with the triangle of the given sort direction.
        /// </summary>
        public SortAdorner(UIElement element, ListSortDirection direction)
            : base(element)
        {
            Direction = direction;
        }
    }
}
