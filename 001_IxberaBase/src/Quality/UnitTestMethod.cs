namespace Ixbera.Base.Quality
{
    /// <summary>
    /// Event delegate for method invokation.
    /// </summary>
    public delegate void UnitTestMethod(UnitTestEvaluation evaluation);
}
