namespace Ixbera.Main
{
    /// <summary>
    /// Enumeration of user interface quaternion editor modes.
    /// </summary>
    public enum QuaternionEditorMode : ulong
    {
        /// <summary>
        /// The edited rotation is assigned.
        /// </summary>
        Assign,

        /// <summary>
        /// The edited rotation is composed with the current rotation.
        /// </summary>
        Compose,
    }
}
