namespace Ixbera.Main
{
    /// <summary>
    /// Enumeration of user interface gizmo pivot points.
    /// </summary>
    public enum TransformPivot : ulong
    {
        /// <summary>
        /// Active entity is used as a reference point.
        /// </summary>
        ActiveEntity,

        /// <summary>
        /// Origin in world space is used as a reference point.
        /// </summary>
        WorkspaceOrigin,

        /// <summary>
        /// Center of bounding box is used as a reference point.
        /// </summary>
        BoundingBoxCenter,

        /// <summary>
        /// Locator gizmo is used as a reference point.
        /// </summary>
        LocatorGizmo,
    }
}
