/*
 * Mutable result a test fills in; it starts as None with no comment.
 */
namespace Ixbera.Base.Quality
{
    public class UnitTestEvaluation
    {
        public UnitTestResult Result { get; set; }
        public string Comment { get; set; }

        public UnitTestEvaluation()
        {
            Result = UnitTestResult.None;
            Comment = null;
        }
    }
}
