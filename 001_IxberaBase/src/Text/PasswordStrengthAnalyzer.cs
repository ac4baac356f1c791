/*
 * Rates a password by estimating its entropy and mapping that number to one of five
 * PasswordStrength bands. Analyze first gets N, the size of the smallest of five fixed character
 * sets the password fits, from GetSymbolSetCount. It then computes L*log2(N) through GetEntropy
 * and compares the result with ascending upper bounds. The DEBUG-only test methods at the end call
 * the same private members with sample strings and report through a UnitTestEvaluation.
 */
using System;
using System.Diagnostics;

using Ixbera.Base.Quality;

namespace Ixbera.Base.Text
{
    public class PasswordStrengthAnalyzer
    {
        /// <summary>
        /// Each bound is about L*log2(N) for one length and set: 8 characters from 26 give
        /// 8*4.7004≈37.6035, 9 from 36 give 46.5293, 10 from 52 give 57.0044, 11 from 62 give
        /// 65.4962 and 12 from 94 give 78.6551.
        /// </summary>
        private const double VeryWeakUpperBoundEntropy =  37.60351774512874;
        private const double     WeakUpperBoundEntropy =  46.529325012980806;
        private const double   NormalUpperBoundEntropy =  57.00439718141092;
        private const double   StrongUpperBoundEntropy =  65.49615941425563;
        /// <summary>
        /// Analyze has no band above this value, since anything over StrongUpperBoundEntropy is
        /// VeryStrong; only TestGetEntropy reads this constant.
        /// </summary>
        private const double VeryStrongUpperBoundEntropy =  78.65506622013166;

        /// <summary>
        /// Set sizes that GetSymbolSetCount returns as N: letters of one case, those plus ten
        /// digits, letters of both cases, those plus digits, and printable ASCII without space.
        /// </summary>
        private const int InsensitiveLatinSymbolCount       = 26;
        private const int InsensitiveAlphanumericSymbolCount= 36;
        private const int SensitiveLatinSymbolCount         = 52;
        private const int SensitiveAlphanumericSymbolCount  = 62;
        private const int ASCIIPrintablesExceptSpaceSymbolCount = 94;

        public static PasswordStrength Analyze(string password)
        {
            int N       = GetSymbolSetCount(password);
            double E    = GetEntropy(password.Length, N);

            // Written as a negation so that a NaN entropy also lands here. With N of 0, Log(0) is
            // negative infinity, so a non-empty password gets negative infinity and an empty one
            // gets 0 times infinity, which is NaN. An empty password with a nonzero N has E of 0
            // and is VeryWeak as well.
            bool veryWeak   = !(E > VeryWeakUpperBoundEntropy);
            // Each band excludes its lower bound and includes its upper one, so a value on a bound
            // belongs to the weaker band; a 9-character lowercase-and-digit password, E≈46.53,
            // sits at the top of Weak.
            bool weak       = VeryWeakUpperBoundEntropy < E  && E <= WeakUpperBoundEntropy;
            bool normal     = WeakUpperBoundEntropy < E      && E <= NormalUpperBoundEntropy;
            bool strong     = NormalUpperBoundEntropy < E    && E <= StrongUpperBoundEntropy;

            if (veryWeak) { return PasswordStrength.VeryWeak; }
            if (weak)   { return PasswordStrength.Weak; }
            if (normal) { return PasswordStrength.Normal; }
            if (strong) { return PasswordStrength.Strong; }

                        return PasswordStrength.VeryStrong;
        }

        /// <summary>
        /// Tests the sets from smallest to largest and returns the first that holds, so a string
        /// passing several predicates gets the smallest N. A string outside all five, such as one
        /// containing a space, gives 0.
        /// </summary>
        private static int GetSymbolSetCount(string password)
        {
            if (password.IsCaseInsensitive())               { return InsensitiveLatinSymbolCount; }
            if (password.IsCaseInsensitiveAlphanumeric())   { return InsensitiveAlphanumericSymbolCount; }
            if (password.IsCaseSensitive())                 { return SensitiveLatinSymbolCount; }
            if (password.IsCaseSensitiveAlphanumeric())     { return SensitiveAlphanumericSymbolCount; }
            if (password.IsASCIIPrintablesExceptSpace())    { return ASCIIPrintablesExceptSpaceSymbolCount; }
            
            return 0;
        }

        /// <summary>
        /// There are no guards here: N of 1 gives 0 for any length, and N of 0 gives negative
        /// infinity or NaN, which Analyze classes as VeryWeak.
        /// </summary>
        private static double GetEntropy(int L, int N)
        {
            // entropy is L * log2(N) == L * ( ln(N) / ln(2) )
            return L * ( System.Math.Log(N) / System.Math.Log(2) ) ;
        }

#region Testing
        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestPasswordAnalysis(UnitTestEvaluation evaluation)
        {
            // Each sample sits at the upper edge of its band (8 lowercase, 9 lowercase-and-digit,
            // 10 mixed-case, 11 mixed alphanumeric and 12 printable characters), so this test
            // exercises the inclusive upper comparisons in Analyze.
            const string p1 = "thfkalsm";
            const string p2 = "fjs134jfs";
            const string p3 = "afkJFSkafk";
            const string p4 = "afksi2142IF";
            const string p5 = "fkso123KFS*%";

            var p1_veryWeak = (PasswordStrengthAnalyzer.Analyze(p1) == PasswordStrength.VeryWeak);
            var p2_weak = (PasswordStrengthAnalyzer.Analyze(p2) == PasswordStrength.Weak);
            var p3_normal = (PasswordStrengthAnalyzer.Analyze(p3) == PasswordStrength.Normal);
            var p4_strong = (PasswordStrengthAnalyzer.Analyze(p4) == PasswordStrength.Strong);
            var p5_veryStrong = (PasswordStrengthAnalyzer.Analyze(p5) == PasswordStrength.VeryStrong);

            if (p1_veryWeak && p2_weak && p3_normal && p4_strong && p5_veryStrong)
            {
                evaluation.Result = UnitTestResult.Passed; return;
            }

            // Puts each failed sample on its own line so that one run shows every mismatch.
            var comment = string.Empty;
            if (!p1_veryWeak)   comment += "p1 failed (" + p1 + ")\n";
            if (!p2_weak)       comment += "p2 failed (" + p2 + ")\n";
            if (!p3_normal)     comment += "p3 failed (" + p3 + ")\n";
            if (!p4_strong)     comment += "p4 failed (" + p4 + ")\n";
            if (!p5_veryStrong) comment += "p5 failed (" + p5 + ")\n";

            evaluation.Comment  = comment;
            evaluation.Result   = UnitTestResult.Failed;
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGetEntropySymbolSetCountValidCases(UnitTestEvaluation evaluation)
        {
            // One sample per symbol set, in GetSymbolSetCount's order, plus p6, whose space puts
            // it outside every set so that it must give 0.
            var p1 = "thisisaninsensitivecase";
            var p2 = "thissan1in168sitivecase";
            var p3 = "tSFiGsaninsAFSitivecase";
            var p4 = "thiASFGFinsensiti3658se";
            var p5 = "t^iASFGFi#se!siti3658se";
            var p6 = "t ^ASFGFi#se!siti3658se";

            var p1_insensitive              = (PasswordStrengthAnalyzer.GetSymbolSetCount(p1) == 26);
            var p2_insensitiveAlphanumeric  = (PasswordStrengthAnalyzer.GetSymbolSetCount(p2) == 36);
            var p3_sensitive                = (PasswordStrengthAnalyzer.GetSymbolSetCount(p3) == 52);
            var p4_sensitiveAlphanumeric    = (PasswordStrengthAnalyzer.GetSymbolSetCount(p4) == 62);
            var p5_asciiPrintablesExceptSpace   = (PasswordStrengthAnalyzer.GetSymbolSetCount(p5) == 94);
            var p6_invalid                  = (PasswordStrengthAnalyzer.GetSymbolSetCount(p6) == 0);

            if (p1_insensitive && p2_insensitiveAlphanumeric && p3_sensitive && 
                p4_sensitiveAlphanumeric && p5_asciiPrintablesExceptSpace && p6_invalid)
            {
                evaluation.Result = UnitTestResult.Passed;
            } else
            {
                evaluation.Result = UnitTestResult.Failed;
            }
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGetEntropy(UnitTestEvaluation evaluation)
        {

            var p1 = "thisisaninsensitivecase";
            var p2 = "thissan1in168sitivecase";
            var p3 = "tSFiGsaninsAFSitivecase";
            var p4 = "thiASFGFinsensiti3658se";
            var p5 = "t^iASFGFi#se!siti3658se";
            var p6 = p5 + " ";

            
            // The samples are 23 characters long (p6 is 24), so even N of 26 gives about 108.1
            // bits and every comparison clears its bound by a wide margin.
            var p1_veryWeakLowerBound               = PasswordStrengthAnalyzer.GetEntropy(p1.Length, 26) >= PasswordStrengthAnalyzer.WeakUpperBoundEntropy;
            var p2_weakLowerBound                   = PasswordStrengthAnalyzer.GetEntropy(p2.Length, 36) >= PasswordStrengthAnalyzer.WeakUpperBoundEntropy;
            var p3_normalLowerBound                 = PasswordStrengthAnalyzer.GetEntropy(p3.Length, 52) >= PasswordStrengthAnalyzer.NormalUpperBoundEntropy;
            var p4_strongLowerBound                 = PasswordStrengthAnalyzer.GetEntropy(p4.Length, 62) >= PasswordStrengthAnalyzer.StrongUpperBoundEntropy;
            var p5_veryStrongLowerBound             = PasswordStrengthAnalyzer.GetEntropy(p5.Length, 94) >= PasswordStrengthAnalyzer.VeryStrongUpperBoundEntropy;
            var p6_veryStrongExceptSpaceLowerBound  = PasswordStrengthAnalyzer.GetEntropy(p6.Length, 94) >= PasswordStrengthAnalyzer.VeryStrongUpperBoundEntropy;
            
            if (p1_veryWeakLowerBound && p2_weakLowerBound && p3_normalLowerBound && p4_strongLowerBound 
                && p5_veryStrongLowerBound && p6_veryStrongExceptSpaceLowerBound)
            {
                evaluation.Result = UnitTestResult.Passed;
            } else
            {
                evaluation.Result = UnitTestResult.Failed;
            }
        }
#endregion
    }
}
