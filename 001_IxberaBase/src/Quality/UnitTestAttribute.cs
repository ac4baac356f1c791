using System;

namespace Ixbera.Base.Quality
{
    /// <summary>
    /// Marks a static, non-public method taking a UnitTestEvaluation as a unit test that
    /// UnitTestBrowser finds. Tags is a comma-separated list.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class UnitTestAttribute : Attribute
    {
        public string Description { get; set; }
        public string Tags { get; set; }
    }
}
