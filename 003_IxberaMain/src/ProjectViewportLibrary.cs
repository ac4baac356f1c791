/*
 * Ulong-backed options for labeling a gizmo's basis axes, and the delegate signature for gizmo
 * interaction events, which receive a sender and GizmoInteractedEventArgs.
 */
using System;
using System.Drawing.Design;
using System.Security.Cryptography;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    public enum GizmoBasisLabeling : ulong { None, Visual, Technical, Mathematical }

    public delegate void GizmoInteractedEventHandler(Object sender, GizmoInteractedEventArgs e);
}
