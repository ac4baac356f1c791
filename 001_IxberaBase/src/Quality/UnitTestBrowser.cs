/*
 * Discovers test methods by reflection and runs them by tag. The constructor collects the
 * non-public static methods marked [UnitTest] declared in the assembly's types. Each is bound to a
 * UnitTestMethod delegate and kept with its name, description and tags in a UnitTestInfo list;
 * methods that cannot be bound are logged and left out. Run executes the tests whose tags overlap
 * the requested ones, each with a fresh UnitTestEvaluation, and logs a report per test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ixbera.Base.Quality
{
    public sealed class UnitTestBrowser
    {
        public UnitTestBrowser(Assembly assembly)
        {
            // Obtain all static, non-public type methods in the given assembly that are declared as unit tests by means of the [UnitTest] attribute.
            // Methods that do not match the signature of UnitTestMethod are reported as failures.
            var binding = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly;
            // Flattens types and their methods into one sequence, keeping only methods that carry
            // the attribute directly.
            var unitTestMethods = assembly.GetTypes()
                .SelectMany(type => type.GetMethods(binding), (type, method) => new { type, method })
                .Where(a => a.method.IsDefined(typeof(UnitTestAttribute), false))
                .Select(a => a.method);
            Tests = new List<UnitTestInfo>();
            foreach (var method in unitTestMethods)
            {
                try
                {
                    // Create actual test method. Throws in case the method signature is invalid.
                    var unitTestMethod = (method.CreateDelegate(typeof(UnitTestMethod)) as UnitTestMethod);
                    // Obtain optional metadata from [UnitTest] attribute.
                    var name = method.DeclaringType.FullName + "." + method.Name;
                    // Description falls back to a placeholder text when the attribute leaves it
                    // null.
                    var attribute = method.GetCustomAttribute<UnitTestAttribute>();
                    var description = attribute.Description ?? "- no description -";
                    // Tags are split on commas without trimming, so "a, b" yields "a" and " b". A
                    // null Tags property leaves the test untagged, and Run never selects untagged
                    // tests.
                    var tags = attribute.Tags?.Split(',');
                    Tests.Add(new UnitTestInfo(unitTestMethod, name, description, tags));
                }
                catch
                {
                    // The method is skipped and never added to Tests.
                    Log.Failure(String.Format("Test method [{0}] in type [{1}] has an invalid signature.", method.Name, method.DeclaringType.Name));
                }
            }
            Log.Report(String.Format("Assembly [{0}] contains {1} executable unit test(s).", assembly.GetName().Name, Tests.Count));
        }

        public void Run(params string[] tags)
        {
            // index counts only the tests that run, while the header shows the total registered,
            // so the last number shown can stay below the total.
            int index = 0;
            foreach (var test in Tests)
            {
                // Tests with no tag in common with the arguments are skipped, so Run called with
                // no arguments runs nothing.
                if (test.Tags != null && test.Tags.Intersect(tags).Count() != 0)
                {
                    var evaluation = new UnitTestEvaluation();
                    try
                    {
                        test.Method(evaluation);
                    }
                    catch
                    {
                        // The evaluation keeps whatever the test set before throwing, possibly
                        // None, and is still reported; any result but Passed is logged as a
                        // warning.
                        Log.Failure(String.Format("Unhandled exception in unit test {0}.", test.Name));
                    }
                    var tag = (test.Tags != null ? String.Join(", ", test.Tags) : "- no tags -");
                    var message =
$@"               Unit Test {++index} of {Tests.Count}
Name:          {test.Name}
Description:   {test.Description}
Tags:          {tag}
Result:        {evaluation.Result}
Comment:       {evaluation.Comment ?? "- no comment -"}
";
                    if (evaluation.Result == UnitTestResult.Passed)
                    {
                        Log.Report(message);
                    }
                    else
                    {
                        Log.Warning(message);
                    }
                }
            }
        }

        /// <summary>
        /// Filled once in the constructor and only read afterwards.
        /// </summary>
        private List<UnitTestInfo> Tests { get; }

        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        [UnitTest]
        [System.Diagnostics.Conditional("DEBUG")]
        static void TestAlwaysPasses(UnitTestEvaluation evaluation)
        {
            evaluation.Result = UnitTestResult.Passed;
            evaluation.Comment = "This test will always pass.";
        }

        /// <summary>
        /// Conditional("DEBUG") only drops compiled call sites, so reflection finds both sample
        /// tests in any build; they carry no tags, so Run never executes them.
        /// </summary>
        [UnitTest]
        [System.Diagnostics.Conditional("DEBUG")]
        static void TestAlwaysFails(UnitTestEvaluation evaluation)
        {
            evaluation.Result = UnitTestResult.Failed;
            evaluation.Comment = "This test will always fail.";
        }
    }
}
