/*
 * Horizontal traversal directions used inside the clipper library, either right to left or left to
 * right.
 */
namespace ExtrasClipperLib
{
    enum Direction
    {
        dRightToLeft,
        dLeftToRight
    };
}
