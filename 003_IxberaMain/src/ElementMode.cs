/*
 * Three ulong-backed element modes: hidden, disabled and enabled.
 */
using System.Drawing.Design;
using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    public enum ElementMode : ulong {Hidden, Disabled, Enabled}
}
