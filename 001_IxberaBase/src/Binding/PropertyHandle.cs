/*
 * Binds an IntPtr value, adding no members to the Property base.
 */
using System;

namespace Ixbera.Base.Binding
{
    public sealed class PropertyHandle : Property<IntPtr>, IPropertyHandle
    {

    }
}
