/*
 * Five ulong-backed annotation styles, numbered from zero in declaration order from Note to
 * Solution.
 */
using System.Drawing.Design;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    public enum AnnotationStyle : ulong { Note, Warning, Problem, Approval, Solution }

}
