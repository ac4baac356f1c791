/*
 * Two ulong-backed camera projection modes: orthographic and perspective.
 */
using System.Drawing.Design;
using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    public enum CameraProjectionMode : ulong 
    { 
        Orthographic, 
        Perspective 
    }

}
