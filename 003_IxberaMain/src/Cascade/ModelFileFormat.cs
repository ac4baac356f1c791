/*
 * File formats used by IModelExporter.Format: STL zero, IGES one, STEP two, as ulong.
 */
namespace Ixbera.Main.Cascade
{
    public enum ModelFileFormat : ulong
    {
        STL,
        IGES,
        STEP
    }
}
