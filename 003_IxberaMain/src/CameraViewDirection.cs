/*
 * Eight camera view directions with the default int backing, including Current and Oblique.
 */
using System.Drawing.Design;
using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    public enum CameraViewDirection
    {
        Current, Leftward, Rightward, Backward, Forward, Downward, Upward, Oblique
    }
}
