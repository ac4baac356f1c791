/*
 * Viewport splits, with None as zero and Single, Double and Triple as one, two and three.
 */
namespace Ixbera.Main
{
    public enum ViewportLayout : ulong
    {
        None = 0,
        Single = 1,
        Double = 2,
        Triple = 3,
    }
}
