/*
 * Draws a small sort-direction triangle inside the right end of the element it adorns. The
 * triangle points up for ascending and down for descending. Both triangle shapes are parsed once
 * in the static constructor and shared by every instance.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Privevex.Noah.UI
{
    /// <summary>
    /// Provides indication about sorting for items in ListView 
    /// </summary>
    public partial class SortAdorner : Adorner
    {
        /// <summary>
        /// Gets the direction of sorting triangle
        /// </summary>
        public ListSortDirection Direction { get; private set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (null == AdornedElement.RenderSize)
                return;

            var target = AdornedElement as FrameworkElement;
            // The 9×8 triangle is placed 15 px in from the right edge and centred vertically,
            // because 4 is half its height. For a 100×24 header it lands at (85, 8).
            drawingContext.PushTransform(
                new TranslateTransform(target.ActualWidth - 15, target.ActualHeight / 2 - 4));
            drawingContext.DrawGeometry(null, _Pen, Direction == ListSortDirection.Ascending
                                                        ? _AscGeometry
                                                        : _DescGeometry);
            // Removes the translation so the offset does not carry over to later drawing in this
            // context.
            drawingContext.Pop();
        }

        static SortAdorner()
        {
            // The ascending shape has its base at y=8 and its apex at (4.5,0), so it points up.
            // The descending shape is the mirror image and points down.
            _AscGeometry = Geometry.Parse("M 0,8 9,8 4.5,0 Z");
            _DescGeometry = Geometry.Parse("M 4.5,8 9,0 0,0 Z");
        }
    }
}
