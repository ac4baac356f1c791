namespace Ixbera.Base.Text
{
    ///<summary>
    /// Classification of a password.
    ///</summary>
    public enum PasswordStrength : int
    {
        /// <summary>
        /// Values rise with strength, so ordered comparisons stay meaningful.
        /// </summary>
        VeryWeak,
        Weak,
        Normal,
        Strong,
        VeryStrong
    }
}
