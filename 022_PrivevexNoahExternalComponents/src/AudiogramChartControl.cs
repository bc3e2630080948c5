namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// The audiogram chart; the graph settings store where its frequency axis is drawn.
    /// </summary>
    public class AudiogramChartControl
    {
        public enum XAxisLocation
        {
            Top,
            Bottom
        }
    }
}
