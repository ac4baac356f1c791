namespace Ixbera.Main
{
    /// <summary>
    /// Enumeration of user interface transformation axis.
    /// </summary>
    public enum TransformAxis : ulong
    {
        /// <summary>
        /// No transformation axis.
        /// </summary>
        None,

        /// <summary>
        /// Axis along the local X axis.
        /// </summary>
        AlongX,

        /// <summary>
        /// Axis along the local Y axis.
        /// </summary>
        AlongY,

        /// <summary>
        /// Axis along the local Z axis.
        /// </summary>
        AlongZ,

        /// <summary>
        /// Locked X axis.
        /// </summary>
        LockX,

        /// <summary>
        /// Locked Y axis.
        /// </summary>
        LockY,

        /// <summary>
        /// Locked Z axis.
        /// </summary>
        LockZ,
    }
}
