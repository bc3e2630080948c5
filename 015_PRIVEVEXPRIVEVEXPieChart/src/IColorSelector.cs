/*
 * Declares a contract for picking a WPF brush for each item.
 */
using System.Windows.Media;

namespace PRIVEVEX.PRIVEVEX.PieChart
{
    public interface IColorSelector
    {
        /// <summary>
        /// Receives the item and its index, so either can select the colour.
        /// </summary>
        Brush SelectBrush(object item, int index);
    }
}
