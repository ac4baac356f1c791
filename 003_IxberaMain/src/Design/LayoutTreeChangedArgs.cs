/*
 * An empty event data type that carries nothing beyond EventArgs.
 */
using System;

namespace Ixbera.Main.Design
{
    public sealed class LayoutTreeChangedArgs : EventArgs
    {

    }
}
