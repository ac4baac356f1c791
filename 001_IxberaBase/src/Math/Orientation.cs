namespace Ixbera.Base.Math
{
    /// <summary>
    /// Describes whether a coordinate system shall be written using left-handed or right-handed convention.
    /// </summary>
    public enum Orientation : ulong
    {
        /// <summary>
        /// RightHanded is zero, so it is the default value.
        /// </summary>
        RightHanded,
        LeftHanded
    }
}
