/*
 * A WPF adorner drawn in the adorner layer over the element passed to its constructor, carrying a
 * mouse point plus write-only offset and chart-size properties for callers to set; its render
 * override draws nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.TextFormatting;
using System.Windows.Documents;
using System.Runtime.CompilerServices;

namespace Privevex.Noah.ExternalComponents
{
    public class AdornerCursorCoordinateDrawer : Adorner
    {
        // Be sure to call the base class constructor.
        public AdornerCursorCoordinateDrawer(UIElement adornedElement) : base(adornedElement)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
        }

		/// <summary>
		/// Auto-property: setting it only stores the point and does not by itself start a new
		/// render pass.
		/// </summary>
		public Point MousePoint { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        public int YOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {  }
        }

        public int XOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {  }
        }

        public int ChartWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public int ChartHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {  }
        }

    }
}
