namespace Ixbera.Base.Quality
{
    /// <summary>
    /// Describes evaluation of a unit test.
    /// </summary>
    public enum UnitTestResult : int
    {
        /// <summary>
        /// None is zero, the default before a test is evaluated.
        /// </summary>
        None,
        Passed,
        Failed
    }
}
