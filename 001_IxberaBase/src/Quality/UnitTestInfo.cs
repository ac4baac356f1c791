/*
 * Immutable record of one discovered test: the delegate to invoke, its qualified name, its
 * description and optional tags, built by UnitTestBrowser and read by Run.
 */
using System.Collections.Generic;

namespace Ixbera.Base.Quality
{
    public class UnitTestInfo
    {
        public UnitTestMethod Method { get; }
        public string Name { get; }
        public string Description { get; }
        public IEnumerable<string> Tags { get; }

        public UnitTestInfo(UnitTestMethod method, string name, string description, IEnumerable<string> tags)
        {
            Method = method;
            Name = name;
            Description = description;
            Tags = tags;
        }
    }
}
