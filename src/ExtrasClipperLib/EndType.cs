/*
 * How path ends are treated when offsetting: as a closed polygon, as a closed line, or as an open
 * path with butt, square or round ends.
 */
namespace ExtrasClipperLib
{
    public enum EndType
    {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound
    }
}
