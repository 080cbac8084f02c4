/*
 * Boolean operations the clipper can apply to subject and clip paths: intersection, union,
 * difference or exclusive or.
 */
namespace ExtrasClipperLib
{
    public enum ClipType
    {
        ctIntersection,
        ctUnion,
        ctDifference,
        ctXor
    }
}
