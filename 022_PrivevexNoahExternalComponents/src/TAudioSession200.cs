using System.Collections.Generic;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// An audiogram session of the 200 format: its audio measurements, each with the tone points
    /// in hearing level per ear.
    /// </summary>
    public class TAudioSession200
    {
        public List<TAudioMeasurement200> AudioMeasurements { get; } = new List<TAudioMeasurement200>();
    }

    public class TAudioMeasurement200
    {
        /// <summary>
        /// Null when the measurement holds no tone points.
        /// </summary>
        public TTonePointsHL TonePointsHL { get; set; }
    }

    /// <summary>
    /// Tone points in hearing level, one set per ear.
    /// </summary>
    public class TTonePointsHL
    {
        public TEarTonePoints TLeft { get; } = new TEarTonePoints();
        public TEarTonePoints TRight { get; } = new TEarTonePoints();
    }

    /// <summary>
    /// The unmasked and the masked thresholds of one ear, ordered by frequency.
    /// </summary>
    public class TEarTonePoints
    {
        public NoahObservableCollectionEx<TTonePoint> ThreshNoMask { get; } = new NoahObservableCollectionEx<TTonePoint>();
        public NoahObservableCollectionEx<TTonePoint> ThreshMask { get; } = new NoahObservableCollectionEx<TTonePoint>();
    }
}
