/*
 * Corner styles used when offsetting paths: square, round or miter.
 */
namespace ExtrasClipperLib
{
    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter
    }
}
