/*
 * Reduces an ordered point list to a requested count in the style of Douglas–Peucker, plotting
 * Presssure against the magnitude of (G, B). The list starts as one segment. The segment whose
 * interior point lies farthest from its end-to-end chord is split at that point, and this repeats.
 * Adjacent segments share their split point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NoahActionConverters
{
    internal class Point
    {
        public Point(double presssure, double g, double b, int index)
        {
            this.Presssure = presssure;
            this.G = g;
            this.B = b;
            // For example, g 3 and b 4 give Y 5.
            this.Y = Math.Sqrt(g*g + b*b);
            this.Index = index;
        }

        public double Presssure { get; set; }
        public double Y { get; set; }
        public double G { get; set; }
        public double B { get; set; }
        public double Index { get; set; }
    }

    internal static class DataReduction
    {
        public static List<Point> DpReductionVariant(List<Point> points, int nPoints)
        {
            // Inputs that are null, have fewer than three points, or are already no longer than
            // nPoints come back as the same list instance, not a copy.
            if (points == null || points.Count < 3 || points.Count <= nPoints)
            {
                return points;
            }

            var tempPoints = new List<Point>();
            var polynoms = new List<Polynom> { new Polynom(points) };

            // Each split adds one segment, so nPoints - 2 splits give nPoints - 1 segments and
            // nPoints kept points. When nPoints is below 3 no split runs and only the two
            // endpoints come back.
            for (var i = 0; i < nPoints - 2; i++)
            {
                var maxDistance = (from x in polynoms
                    orderby x.MaxDistance descending
                    select x).First();

                // Inserting the front part before the shortened segment keeps the list in input
                // order. OrderBy is stable, so on a tie the earliest segment is split.
                polynoms.Insert(polynoms.IndexOf(maxDistance), maxDistance.SplitAtMaxDistance());
            }

            tempPoints.Add(polynoms[0].FirstPoint);
            tempPoints.AddRange(polynoms.Select(polynom => polynom.LastPoint));

            return tempPoints;
        }

        private class Polynom
        {
            private readonly List<Point> _polynompoints;

            private int MaxDistancePointIndex { get; set; }

            public Point FirstPoint
            {
                get { return _polynompoints.First(); }
            }

            public Point LastPoint
            {
                get { return _polynompoints.Last(); }
            }

            public double MaxDistance { get; private set; }

            public Polynom(IEnumerable<Point> polynomPoints)
            {
                _polynompoints = new List<Point>();
                _polynompoints.AddRange(polynomPoints);

                CalcDistance();
            }


            private void CalcDistance()
            {
                MaxDistance = 0;
                MaxDistancePointIndex = (_polynompoints.Count - 1) / 2;

                for (var i = 0; i < _polynompoints.Count - 1; i++)
                {
                    var distance = PerpendicularDistance(FirstPoint, LastPoint, _polynompoints[i]);

                    // Strict comparison keeps the earliest point when distances tie; when all are
                    // 0, the middle point is kept.
                    if (distance <= MaxDistance) continue;

                    MaxDistancePointIndex = i;
                    MaxDistance = distance;
                }

                // A segment with fewer than three points has no interior point, and -1 ranks it
                // below any segment that can still be split.
                if (_polynompoints.Count < 3) MaxDistance = -1;
            }

            public Polynom SplitAtMaxDistance()
            {
                // Both parts keep the split point: with five points split at index 2, the new part
                // holds indices 0 to 2 and this one keeps 2 to 4.
                var newPolynom = _polynompoints.GetRange(0, MaxDistancePointIndex + 1);
                _polynompoints.RemoveRange(0, MaxDistancePointIndex);

                CalcDistance();

                return new Polynom(newPolynom);
            }
        }

        private static double PerpendicularDistance
            (Point firstPoint, Point lastPoint, Point currentPoint)
        {
            var numerator =
                Math.Abs(0.5 * (firstPoint.Presssure * lastPoint.Y + lastPoint.Presssure * currentPoint.Y +
                                currentPoint.Presssure * firstPoint.Y - lastPoint.Presssure * firstPoint.Y -
                                currentPoint.Presssure * lastPoint.Y - firstPoint.Presssure * currentPoint.Y));

            var denominator = Math.Sqrt(Math.Pow(firstPoint.Presssure - lastPoint.Presssure, 2) +
                                        Math.Pow(firstPoint.Y - lastPoint.Y, 2));


            // Twice the triangle's area divided by its base gives its height. First (0,0), last
            // (4,0) and current (2,3) give area 6 and base 4, so the result is 3.
            return numerator/denominator*2;
        }
    }
}
