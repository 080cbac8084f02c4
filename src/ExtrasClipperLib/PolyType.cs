/*
 * Marks whether a path is added to the clipper as subject input or as clip input.
 */
namespace ExtrasClipperLib
{
    public enum PolyType
    {
        ptSubject,
        ptClip
    }
}
