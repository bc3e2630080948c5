/*
 * Pairs a curve marker with the curve type to draw, which defaults to a line, and a flag that
 * defaults to false.
 */
namespace Privevex.Noah.ExternalComponents
{
    public class CurveCurveMarkerInfo
    {
        public CurveMarkers marker;
        public CurveType DrawCurve;
        public bool ForcedRightCurveLineSame;
        public CurveCurveMarkerInfo(CurveMarkers cm, CurveType dc = CurveType.Line, bool frs = false)
        {
            marker = cm;
            DrawCurve = dc;
            ForcedRightCurveLineSame = frs;
        }
    }
}
