/*
 * Marks whether an edge lies on the left or the right side, used inside the clipper library.
 */
namespace ExtrasClipperLib
{
    enum EdgeSide { esLeft, esRight };
}
