/*
 * Debug-only unit tests for ProfileData recalculation across circular, rectangular, square,
 * generic, compact and diamond profiles. Each test gets a profile in one of two ways: from the
 * shared ProfileDataFactory with a chosen ProfileCalculationBasis, or by initializing a
 * ProfileData directly. It may then override one input such as TotalArea, TotalHeight or
 * PartingRatio, calls Recalculate, and passes the profile or selected values to an assert helper
 * in the region at the bottom. The helpers write the verdict into the UnitTestEvaluation they
 * receive: Result is always set, and Comment is built from the offending values only on failure.
 * All tests share one Random and one factory instance, so inputs change from run to run and a
 * failure may not reproduce on the next run.
 */
using System;
using System.Diagnostics;
using Ixbera.Base.Math;
using Ixbera.Base.Quality;
using Ixbera.Main.Design;


namespace Ixbera.Interop.Geometry.Design
{
  public static class ProfileDataTests
  {
    /// <summary>
    /// A single default-seeded generator used for every random ratio, area, height and diameter in
    /// the tests below. Its seed differs per run, so the values behind a failed run are only
    /// visible through the evaluation comments.
    /// </summary>
    private static readonly Random _rnd          = new Random();
    /// <summary>
    /// One factory instance serves every CreateRandom call in this class; each test asks it for a
    /// fresh profile of the shape under test and then reads the result after Recalculate.
    /// </summary>
    private static readonly ProfileDataFactory _pFactory = new ProfileDataFactory();

    /// <summary>
    /// Conditional("DEBUG") makes the compiler drop calls to this method from code built without
    /// the DEBUG symbol; the method itself still compiles, as with every test below. With the Area
    /// basis and TotalArea forced to 0, Circumference must come out exactly 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileHasZeroCircunferenceWhenAreaIsZero(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Area);
      // The override comes after creation and before Recalculate, so the asserted value is read
      // after recalculation from the zeroed area rather than from the factory's random one.
      circularProfile.TotalArea = 0;
      circularProfile.Recalculate();
      AssertValueIsZero(circularProfile.Circumference, nameof(circularProfile.Circumference), evaluation);
    }

    /// <summary>
    /// Same setup as the previous test, but TotalHeight must be zero as well; on failure the
    /// comment lists each value that was not zero.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileHasZeroCircumferenceAndTotalHeightWhenTotalAreaIsZero(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Area);
      circularProfile.TotalArea = 0;
      circularProfile.Recalculate();
      AssertTwoValuesAreZero(    circularProfile.Circumference, nameof(circularProfile.Circumference)
                             ,   circularProfile.TotalHeight  , nameof(circularProfile.TotalHeight  ), evaluation);
    }

    /// <summary>
    /// No input is overridden here, so the test relies on the factory's random Area-basis circular
    /// profile yielding strictly positive Circumference and TotalHeight; a value of exactly 0
    /// counts as a failure.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileCircumferenceIsPositiveIfTotalHeightIsPositiveOnAreaCalculationBasis(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Area);
      circularProfile.Recalculate();
      AssertTwoValuesPositive(    circularProfile.Circumference, nameof(circularProfile.Circumference)
                              ,   circularProfile.TotalHeight  , nameof(circularProfile.TotalHeight  ), evaluation);
    }
    
    /// <summary>
    /// On the Height basis the input that is zeroed is TotalHeight, and TotalArea is checked as a
    /// derived output next to Circumference; the method name mentions area, but the code sets
    /// height.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileCircumferenceIsZeroIfAreaIsZeroOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Height);
      circularProfile.TotalHeight = 0;
      circularProfile.Recalculate();
      AssertTwoValuesAreZero(    circularProfile.Circumference, nameof(circularProfile.Circumference)
                             ,   circularProfile.TotalArea   , nameof(circularProfile.TotalArea  ), evaluation);
    }
    

    /// <summary>
    /// Height-basis counterpart of the positive area-basis test: both Circumference and the
    /// TotalArea computed from the random height must exceed zero.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileCircumferenceIsPositiveIfAreaIsPositiveOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Height);
      circularProfile.Recalculate();
      AssertTwoValuesPositive(    circularProfile.Circumference, nameof(circularProfile.Circumference)
                             ,    circularProfile.TotalArea    , nameof(circularProfile.TotalArea   ), evaluation);
    }

    /// <summary>
    /// PartingRatio 0 must leave Height.X1 exactly 0; the literal "Height1st" names X1 in the
    /// failure message.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileHeight1stIsZeroIfPartingRatioIsZero(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Area);
      circularProfile.PartingRatio = 0;
      circularProfile.Recalculate();
      AssertValueIsZero(circularProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// The other end of the ratio range: PartingRatio 100 must make Height.X2 exactly 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileHeight2ndIsZeroIfPartingRatioIsOneHundred(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Area);
      circularProfile.PartingRatio = 100;
      circularProfile.Recalculate();
      AssertValueIsZero(circularProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// Next(1, 101) yields 1 to 100 because the upper bound is exclusive, so ratio 0 is left to the
    /// ratio-only test; with zero area Height.X1 must still be 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileHeight1stIsZeroIfAreaIsZeroAndPartingRatioPositive(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Area);
      circularProfile.TotalArea    = 0;
      circularProfile.PartingRatio = _rnd.Next(1, 101);
      circularProfile.Recalculate();
      AssertValueIsZero(circularProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Next(0, 100) yields 0 to 99, which leaves out only the ratio 100 case covered above; with
    /// zero area Height.X2 must be 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileHeight2ndIsZeroIfAreaIsZeroAndPartingRatioNon100(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Area);
      circularProfile.TotalArea    = 0;
      circularProfile.PartingRatio = _rnd.Next(0, 100);
      circularProfile.Recalculate();
      AssertValueIsZero(circularProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// Applies the non-negative check to every length-like property of a random Area-basis circular
    /// profile.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileHasPositiveLengtValues(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Area);
      circularProfile.Recalculate();
      AssertPositiveLengths(circularProfile, evaluation);
    }

    /// <summary>
    /// TotalHeight must equal Height.X1 + Height.X2 exactly after recalculation of an unmodified
    /// random profile.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileTotalHeightEqualsToSumOfHeight1stAnd2nd(UnitTestEvaluation evaluation)
    {
      var circularProfile = _pFactory.CreateRandomCircular(ProfileCalculationBasis.Area);
      circularProfile.Recalculate();
      AssertTotalHeightEqualToSumOfHeight1stAnd2nd(circularProfile, evaluation);
    }

    /// <summary>
    /// The rectangle tests repeat the circular set with CreateRandomRectangle and add a
    /// fillet-radius check at the end; this one requires Circumference 0 once TotalArea is 0 on the
    /// Area basis.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileHasZeroCircunferenceWhenAreaIsZero(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Area);
      rectangleProfile.TotalArea = 0;
      rectangleProfile.Recalculate();
      AssertValueIsZero(rectangleProfile.Circumference, nameof(rectangleProfile.Circumference), evaluation);
    }

    /// <summary>
    /// Zero area on the Area basis must zero both Circumference and TotalHeight of the rectangle.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileHasZeroCircumferenceAndTotalHeightWhenTotalAreaIsZero(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Area);
      rectangleProfile.TotalArea = 0;
      rectangleProfile.Recalculate();
      AssertTwoValuesAreZero(    rectangleProfile.Circumference, nameof(rectangleProfile.Circumference)
                             ,   rectangleProfile.TotalHeight  , nameof(rectangleProfile.TotalHeight  ), evaluation);
    }

    /// <summary>
    /// An untouched random Area-basis rectangle must give strictly positive Circumference and
    /// TotalHeight.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileCircumferenceIsPositiveIfTotalHeightIsPositiveOnAreaCalculationBasis(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Area);
      rectangleProfile.Recalculate();
      AssertTwoValuesPositive(    rectangleProfile.Circumference, nameof(rectangleProfile.Circumference)
                              ,   rectangleProfile.TotalHeight  , nameof(rectangleProfile.TotalHeight  ), evaluation);
    }
    
    /// <summary>
    /// TotalHeight is the zeroed input on the Height basis; Circumference and the derived TotalArea
    /// must both be 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileCircumferenceIsZeroIfAreaIsZeroOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Height);
      rectangleProfile.TotalHeight = 0;
      rectangleProfile.Recalculate();
      AssertTwoValuesAreZero(    rectangleProfile.Circumference, nameof(rectangleProfile.Circumference)
                             ,   rectangleProfile.TotalArea   , nameof(rectangleProfile.TotalArea  ), evaluation);
    }
    

    /// <summary>
    /// A random Height-basis rectangle must produce positive Circumference and TotalArea.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileCircumferenceIsPositiveIfAreaIsPositiveOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Height);
      rectangleProfile.Recalculate();
      AssertTwoValuesPositive(    rectangleProfile.Circumference, nameof(rectangleProfile.Circumference)
                             ,    rectangleProfile.TotalArea    , nameof(rectangleProfile.TotalArea   ), evaluation);
    }

    /// <summary>
    /// Ratio 0 must put no height into Height.X1 of the rectangle.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileHeight1stIsZeroIfPartingRatioIsZero(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Area);
      rectangleProfile.PartingRatio = 0;
      rectangleProfile.Recalculate();
      AssertValueIsZero(rectangleProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Ratio 100 must put no height into Height.X2 of the rectangle.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileHeight2ndIsZeroIfPartingRatioIsOneHundred(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Area);
      rectangleProfile.PartingRatio = 100;
      rectangleProfile.Recalculate();
      AssertValueIsZero(rectangleProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// Random ratio in 1 to 100 with zero area; Height.X1 must still be exactly 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileHeight1stIsZeroIfAreaIsZeroAndPartingRatioPositive(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Area);
      rectangleProfile.TotalArea    = 0;
      rectangleProfile.PartingRatio = _rnd.Next(1, 101);
      rectangleProfile.Recalculate();
      AssertValueIsZero(rectangleProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Random ratio in 0 to 99 with zero area; Height.X2 must still be exactly 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileHeight2ndIsZeroIfAreaIsZeroAndPartingRatioNon100(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Area);
      rectangleProfile.TotalArea    = 0;
      rectangleProfile.PartingRatio = _rnd.Next(0, 100);
      rectangleProfile.Recalculate();
      AssertValueIsZero(rectangleProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// All nineteen length-like properties of the recalculated rectangle must be zero or greater.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileHasPositiveLengtValues(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Area);
      rectangleProfile.Recalculate();
      AssertPositiveLengths(rectangleProfile, evaluation);
    }

    /// <summary>
    /// The two partial heights of the rectangle must add up to TotalHeight with no tolerance.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileTotalHeightEqualsToSumOfHeight1stAnd2nd(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Area);
      rectangleProfile.Recalculate();
      AssertTotalHeightEqualToSumOfHeight1stAnd2nd(rectangleProfile, evaluation);
    }

    /// <summary>
    /// Both fillet radii of the recalculated rectangle must be whole multiples of FilletIncrement,
    /// checked through the remainder operator.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileFilletRadiusModuloFilletIncrementShouldBeZero(UnitTestEvaluation evaluation)
    {
      var rectangleProfile = _pFactory.CreateRandomRectangle(ProfileCalculationBasis.Area);
      rectangleProfile.Recalculate();
      AssertFilletRadiusModuloFilletIncrementIsZero(rectangleProfile, evaluation);
    }

    /// <summary>
    /// The square tests follow the rectangle set with CreateRandomSquare; zero area on the Area
    /// basis must give zero Circumference.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileHasZeroCircunferenceWhenAreaIsZero(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Area);
      squareProfile.TotalArea = 0;
      squareProfile.Recalculate();
      AssertValueIsZero(squareProfile.Circumference, nameof(squareProfile.Circumference), evaluation);
    }

    /// <summary>
    /// For a square with zero area, Circumference and TotalHeight must both be 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileHasZeroCircumferenceAndTotalHeightWhenTotalAreaIsZero(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Area);
      squareProfile.TotalArea = 0;
      squareProfile.Recalculate();
      AssertTwoValuesAreZero(    squareProfile.Circumference, nameof(squareProfile.Circumference)
                             ,   squareProfile.TotalHeight  , nameof(squareProfile.TotalHeight  ), evaluation);
    }

    /// <summary>
    /// A random Area-basis square must end up with positive Circumference and TotalHeight.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileCircumferenceIsPositiveIfTotalHeightIsPositiveOnAreaCalculationBasis(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Area);
      squareProfile.Recalculate();
      AssertTwoValuesPositive(    squareProfile.Circumference, nameof(squareProfile.Circumference)
                              ,   squareProfile.TotalHeight  , nameof(squareProfile.TotalHeight  ), evaluation);
    }
    
    /// <summary>
    /// Zeroing TotalHeight of a Height-basis square must zero Circumference and the derived
    /// TotalArea.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileCircumferenceIsZeroIfAreaIsZeroOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Height);
      squareProfile.TotalHeight = 0;
      squareProfile.Recalculate();
      AssertTwoValuesAreZero(    squareProfile.Circumference, nameof(squareProfile.Circumference)
                             ,   squareProfile.TotalArea   , nameof(squareProfile.TotalArea  ), evaluation);
    }
    
    /// <summary>
    /// A random Height-basis square must produce positive Circumference and TotalArea.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileCircumferenceIsPositiveIfAreaIsPositiveOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Height);
      squareProfile.Recalculate();
      AssertTwoValuesPositive(    squareProfile.Circumference, nameof(squareProfile.Circumference)
                             ,    squareProfile.TotalArea    , nameof(squareProfile.TotalArea   ), evaluation);
    }

    /// <summary>
    /// Ratio 0 on a square must leave Height.X1 at exactly 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileHeight1stIsZeroIfPartingRatioIsZero(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Area);
      squareProfile.PartingRatio = 0;
      squareProfile.Recalculate();
      AssertValueIsZero(squareProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Ratio 100 on a square must leave Height.X2 at exactly 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileHeight2ndIsZeroIfPartingRatioIsOneHundred(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Area);
      squareProfile.PartingRatio = 100;
      squareProfile.Recalculate();
      AssertValueIsZero(squareProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// Zero area with a ratio from 1 to 100 must still give the square a Height.X1 of 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileHeight1stIsZeroIfAreaIsZeroAndPartingRatioPositive(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Area);
      squareProfile.TotalArea    = 0;
      squareProfile.PartingRatio = _rnd.Next(1, 101);
      squareProfile.Recalculate();
      AssertValueIsZero(squareProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Zero area with a ratio from 0 to 99 must still give the square a Height.X2 of 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileHeight2ndIsZeroIfAreaIsZeroAndPartingRatioNon100(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Area);
      squareProfile.TotalArea    = 0;
      squareProfile.PartingRatio = _rnd.Next(0, 100);
      squareProfile.Recalculate();
      AssertValueIsZero(squareProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// No length-like property of the recalculated square may be negative.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileHasPositiveLengtValues(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Area);
      squareProfile.Recalculate();
      AssertPositiveLengths(squareProfile, evaluation);
    }

    /// <summary>
    /// The square's TotalHeight must equal the exact sum of its two partial heights.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileTotalHeightEqualsToSumOfHeight1stAnd2nd(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Area);
      squareProfile.Recalculate();
      AssertTotalHeightEqualToSumOfHeight1stAnd2nd(squareProfile, evaluation);
    }

    /// <summary>
    /// The square's fillet radii must be exact multiples of its FilletIncrement.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileFilletRadiusModuloFilletIncrementShouldBeZero(UnitTestEvaluation evaluation)
    {
      var squareProfile = _pFactory.CreateRandomSquare(ProfileCalculationBasis.Area);
      squareProfile.Recalculate();
      AssertFilletRadiusModuloFilletIncrementIsZero(squareProfile, evaluation);
    }

    /// <summary>
    /// The generic tests use CreateRandomGeneric; zero TotalArea on the Area basis must make
    /// Circumference 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileHasZeroCircunferenceWhenTotalAreaIsZero(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Area);
      genericProfile.TotalArea = 0;
      genericProfile.Recalculate();
      AssertValueIsZero(genericProfile.Circumference, nameof(genericProfile.Circumference), evaluation);
    }

    /// <summary>
    /// Zero TotalArea must zero both Circumference and TotalHeight of the generic profile.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileHasZeroCircumferenceAndTotalHeightWhenTotalAreaIsZero(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Area);
      genericProfile.TotalArea = 0;
      genericProfile.Recalculate();
      AssertTwoValuesAreZero(    genericProfile.Circumference, nameof(genericProfile.Circumference)
                             ,   genericProfile.TotalHeight  , nameof(genericProfile.TotalHeight  ), evaluation);
    }
    
    /// <summary>
    /// On the Height basis, zeroing TotalHeight must zero Circumference and TotalArea of the
    /// generic profile.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileCircumferenceIsZeroIfAreaIsZeroOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Height);
      genericProfile.TotalHeight = 0;
      genericProfile.Recalculate();
      AssertTwoValuesAreZero(    genericProfile.Circumference, nameof(genericProfile.Circumference)
                             ,   genericProfile.TotalArea   , nameof(genericProfile.TotalArea  ), evaluation);
    }

    /// <summary>
    /// Ratio 0 must leave Height.X1 of the generic profile at 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileHeight1stIsZeroIfPartingRatioIsZero(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Area);
      genericProfile.PartingRatio = 0;
      genericProfile.Recalculate();
      AssertValueIsZero(genericProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Ratio 100 must leave Height.X2 of the generic profile at 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileHeight2ndIsZeroIfPartingRatioIsOneHundred(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Area);
      genericProfile.PartingRatio = 100;
      genericProfile.Recalculate();
      AssertValueIsZero(genericProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// Zero area and a ratio from 1 to 100 must still give the generic profile a Height.X1 of 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileHeight1stIsZeroIfAreaIsZeroAndPartingRatioPositive(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Area);
      genericProfile.TotalArea    = 0;
      genericProfile.PartingRatio = _rnd.Next(1, 101);
      genericProfile.Recalculate();
      AssertValueIsZero(genericProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Zero area and a ratio from 0 to 99 must still give the generic profile a Height.X2 of 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileHeight2ndIsZeroIfAreaIsZeroAndPartingRatioNon100(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Area);
      genericProfile.TotalArea    = 0;
      genericProfile.PartingRatio = _rnd.Next(0, 100);
      genericProfile.Recalculate();
      AssertValueIsZero(genericProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// Every length-like property of the recalculated generic profile must be zero or greater.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileHasPositiveLengtValues(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Area);
      genericProfile.Recalculate();
      AssertPositiveLengths(genericProfile, evaluation);
    }

    /// <summary>
    /// Diameter must be strictly greater than both Width values and both inner and outer fillet
    /// widths; a tie counts as a failure.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileDiameterIsTheLargerstWidth(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Area);
      genericProfile.Recalculate();
      AssertDiameterTheLargestWidth(genericProfile, evaluation);
    }

    /// <summary>
    /// The generic profile's TotalHeight must equal Height.X1 + Height.X2 exactly.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileTotalHeightEqualsToSumOfHeight1stAnd2nd(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Area);
      genericProfile.Recalculate();
      AssertTotalHeightEqualToSumOfHeight1stAnd2nd(genericProfile, evaluation);
    }

    /// <summary>
    /// Both fillet radii of the generic profile must leave no remainder when divided by
    /// FilletIncrement.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void GenericProfileFilletRadiusModuloFilletIncrementShouldBeZero(UnitTestEvaluation evaluation)
    {
      var genericProfile = _pFactory.CreateRandomGeneric(ProfileCalculationBasis.Area);
      genericProfile.Recalculate();
      AssertFilletRadiusModuloFilletIncrementIsZero(genericProfile, evaluation);
    }

    /// <summary>
    /// The compact tests mirror the generic set, including the diameter check, with
    /// CreateRandomCompact; zero area must make Circumference 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileHasZeroCircunferenceWhenAreaIsZero(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.TotalArea = 0;
      compactProfile.Recalculate();
      AssertValueIsZero(compactProfile.Circumference, nameof(compactProfile.Circumference), evaluation);
    }

    /// <summary>
    /// Zero area must zero both Circumference and TotalHeight of the compact profile.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileHasZeroCircumferenceAndTotalHeightWhenTotalAreaIsZero(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.TotalArea = 0;
      compactProfile.Recalculate();
      AssertTwoValuesAreZero(    compactProfile.Circumference, nameof(compactProfile.Circumference)
                             ,   compactProfile.TotalHeight  , nameof(compactProfile.TotalHeight  ), evaluation);
    }

    /// <summary>
    /// A random Area-basis compact profile must give positive Circumference and TotalHeight.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileCircumferenceIsPositiveIfTotalHeightIsPositiveOnAreaCalculationBasis(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.Recalculate();
      AssertTwoValuesPositive(    compactProfile.Circumference, nameof(compactProfile.Circumference)
                              ,   compactProfile.TotalHeight  , nameof(compactProfile.TotalHeight  ), evaluation);
    }
    
    /// <summary>
    /// Zeroing TotalHeight on the Height basis must zero Circumference and TotalArea of the compact
    /// profile.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileCircumferenceIsZeroIfAreaIsZeroOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Height);
      compactProfile.TotalHeight = 0;
      compactProfile.Recalculate();
      AssertTwoValuesAreZero(    compactProfile.Circumference, nameof(compactProfile.Circumference)
                             ,   compactProfile.TotalArea   , nameof(compactProfile.TotalArea  ), evaluation);
    }
    
    /// <summary>
    /// A random Height-basis compact profile must give positive Circumference and TotalArea.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileCircumferenceIsPositiveIfAreaIsPositiveOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Height);
      compactProfile.Recalculate();
      AssertTwoValuesPositive(    compactProfile.Circumference, nameof(compactProfile.Circumference)
                             ,    compactProfile.TotalArea    , nameof(compactProfile.TotalArea   ), evaluation);
    }

    /// <summary>
    /// Ratio 0 must leave Height.X1 of the compact profile at 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileHeight1stIsZeroIfPartingRatioIsZero(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.PartingRatio = 0;
      compactProfile.Recalculate();
      AssertValueIsZero(compactProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Ratio 100 must leave Height.X2 of the compact profile at 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileHeight2ndIsZeroIfPartingRatioIsOneHundred(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.PartingRatio = 100;
      compactProfile.Recalculate();
      AssertValueIsZero(compactProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// Zero area with a ratio from 1 to 100 must keep Height.X1 of the compact profile at 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileHeight1stIsZeroIfAreaIsZeroAndPartingRatioPositive(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.TotalArea    = 0;
      compactProfile.PartingRatio = _rnd.Next(1, 101);
      compactProfile.Recalculate();
      AssertValueIsZero(compactProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Zero area with a ratio from 0 to 99 must keep Height.X2 of the compact profile at 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileHeight2ndIsZeroIfAreaIsZeroAndPartingRatioNon100(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.TotalArea    = 0;
      compactProfile.PartingRatio = _rnd.Next(0, 100);
      compactProfile.Recalculate();
      AssertValueIsZero(compactProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// No length-like property of the recalculated compact profile may be negative.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileHasPositiveLengtValues(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.Recalculate();
      AssertPositiveLengths(compactProfile, evaluation);
    }

    /// <summary>
    /// For a compact profile, Diameter must be strictly larger than all six width values checked by
    /// the helper.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileDiameterIsTheLargerstWidth(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.Recalculate();
      AssertDiameterTheLargestWidth(compactProfile, evaluation);
    }

    /// <summary>
    /// The compact profile's partial heights must sum exactly to TotalHeight.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileTotalHeightEqualsToSumOfHeight1stAnd2nd(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.Recalculate();
      AssertTotalHeightEqualToSumOfHeight1stAnd2nd(compactProfile, evaluation);
    }

    /// <summary>
    /// The compact profile's fillet radii must be exact multiples of FilletIncrement.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CompactProfileFilletRadiusModuloFilletIncrementShouldBeZero(UnitTestEvaluation evaluation)
    {
      var compactProfile = _pFactory.CreateRandomCompact(ProfileCalculationBasis.Area);
      compactProfile.Recalculate();
      AssertFilletRadiusModuloFilletIncrementIsZero(compactProfile, evaluation);
    }
    

    /// <summary>
    /// The diamond tests repeat the rectangle set with CreateRandomDiamond; zero area must make
    /// Circumference 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileHasZeroCircunferenceWhenAreaIsZero(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Area);
      diamondProfile.TotalArea = 0;
      diamondProfile.Recalculate();
      AssertValueIsZero(diamondProfile.Circumference, nameof(diamondProfile.Circumference), evaluation);
    }

    /// <summary>
    /// Zero area must zero both Circumference and TotalHeight of the diamond.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileHasZeroCircumferenceAndTotalHeightWhenTotalAreaIsZero(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Area);
      diamondProfile.TotalArea = 0;
      diamondProfile.Recalculate();
      AssertTwoValuesAreZero(    diamondProfile.Circumference, nameof(diamondProfile.Circumference)
                             ,   diamondProfile.TotalHeight  , nameof(diamondProfile.TotalHeight  ), evaluation);
    }

    /// <summary>
    /// A random Area-basis diamond must yield positive Circumference and TotalHeight.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileCircumferenceIsPositiveIfTotalHeightIsPositiveOnAreaCalculationBasis(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Area);
      diamondProfile.Recalculate();
      AssertTwoValuesPositive(    diamondProfile.Circumference, nameof(diamondProfile.Circumference)
                              ,   diamondProfile.TotalHeight  , nameof(diamondProfile.TotalHeight  ), evaluation);
    }
    
    /// <summary>
    /// Zeroing TotalHeight of a Height-basis diamond must zero Circumference and TotalArea.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileCircumferenceIsZeroIfAreaIsZeroOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Height);
      diamondProfile.TotalHeight = 0;
      diamondProfile.Recalculate();
      AssertTwoValuesAreZero(    diamondProfile.Circumference, nameof(diamondProfile.Circumference)
                             ,   diamondProfile.TotalArea   , nameof(diamondProfile.TotalArea  ), evaluation);
    }
    
    /// <summary>
    /// A random Height-basis diamond must yield positive Circumference and TotalArea.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileCircumferenceIsPositiveIfAreaIsPositiveOnHeightCalculationBasis(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Height);
      diamondProfile.Recalculate();
      AssertTwoValuesPositive(    diamondProfile.Circumference, nameof(diamondProfile.Circumference)
                             ,    diamondProfile.TotalArea    , nameof(diamondProfile.TotalArea   ), evaluation);
    }

    /// <summary>
    /// Ratio 0 must leave Height.X1 of the diamond at 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileHeight1stIsZeroIfPartingRatioIsZero(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Area);
      diamondProfile.PartingRatio = 0;
      diamondProfile.Recalculate();
      AssertValueIsZero(diamondProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Ratio 100 must leave Height.X2 of the diamond at 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileHeight2ndIsZeroIfPartingRatioIsOneHundred(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Area);
      diamondProfile.PartingRatio = 100;
      diamondProfile.Recalculate();
      AssertValueIsZero(diamondProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// Zero area with a ratio from 1 to 100 must keep Height.X1 of the diamond at 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileHeight1stIsZeroIfAreaIsZeroAndPartingRatioPositive(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Area);
      diamondProfile.TotalArea    = 0;
      diamondProfile.PartingRatio = _rnd.Next(1, 101);
      diamondProfile.Recalculate();
      AssertValueIsZero(diamondProfile.Height.X1, "Height1st", evaluation);
    }

    /// <summary>
    /// Zero area with a ratio from 0 to 99 must keep Height.X2 of the diamond at 0.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileHeight2ndIsZeroIfAreaIsZeroAndPartingRatioNon100(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Area);
      diamondProfile.TotalArea    = 0;
      diamondProfile.PartingRatio = _rnd.Next(0, 100);
      diamondProfile.Recalculate();
      AssertValueIsZero(diamondProfile.Height.X2, "Height2nd", evaluation);
    }

    /// <summary>
    /// Every length-like property of the recalculated diamond must be zero or greater.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileHasPositiveLengtValues(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Area);
      diamondProfile.Recalculate();
      AssertPositiveLengths(diamondProfile, evaluation);
    }

    /// <summary>
    /// The diamond's TotalHeight must equal the exact sum of its two partial heights.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileTotalHeightEqualsToSumOfHeight1stAnd2nd(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Area);
      diamondProfile.Recalculate();
      AssertTotalHeightEqualToSumOfHeight1stAnd2nd(diamondProfile, evaluation);
    }

    /// <summary>
    /// Both fillet radii of the diamond must be whole multiples of FilletIncrement.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void DiamondProfileFilletRadiusModuloFilletIncrementShouldBeZero(UnitTestEvaluation evaluation)
    {
      var diamondProfile = _pFactory.CreateRandomDiamond(ProfileCalculationBasis.Area);
      diamondProfile.Recalculate();
      AssertFilletRadiusModuloFilletIncrementIsZero(diamondProfile, evaluation);
    }

    /// <summary>
    /// From here on the tests build ProfileData directly instead of using the factory, so every
    /// property not named in the initializer keeps its default. This circular profile gets only an
    /// area, drawn from NextDouble in [0, 1), and the Area basis.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileWithAreaCalculationBasisHasValidAreaCircumferenceAndDiameter(UnitTestEvaluation evaluation)
    {
      var sut = new ProfileData
      {
        Shape            = ProfileShape.Circular,
        TotalArea        = _rnd.NextDouble(),
        CalculationBasis = ProfileCalculationBasis.Area
      };
      sut.Recalculate();
      AssertCircularAreaCircumferenceAndDiameter(sut, evaluation);
    }


    /// <summary>
    /// Height-basis circular profile built from a random TotalHeight in [0, 1). The helper derives
    /// its expectations from TotalArea, so here it checks the area that Recalculate computed from
    /// the height.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void CircularProfileWithHeightCalculationBasisHasValidAreaCircumferenceAndDiameter(UnitTestEvaluation evaluation)
    {
      var sut = new ProfileData
      {
        Shape            = ProfileShape.Circular,
        TotalHeight      = _rnd.NextDouble(),
        CalculationBasis = ProfileCalculationBasis.Height
      };
      sut.Recalculate();
      AssertCircularAreaCircumferenceAndDiameter(sut, evaluation);
    }


    /// <summary>
    /// Square on the Area basis with a random area and a PartingRatio from Next(101), that is 0 to
    /// 100 inclusive; the helper checks area and circumference against the recalculated Diameter.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileWithAreaCalculationBasisHasValidAreaAndCircumference(UnitTestEvaluation evaluation)
    {
      var sut = new ProfileData
      {
        Shape            = ProfileShape.Square,
        TotalArea        = _rnd.NextDouble(),
        PartingRatio     = _rnd.Next(101),
        CalculationBasis = ProfileCalculationBasis.Area
      };
      sut.Recalculate();
      AssertSquareProfileAreaAndCircumference(sut, evaluation);
    }


    /// <summary>
    /// Square on the Height basis with a random height and ratio; the same Diameter-based area and
    /// circumference formulas must hold after recalculation.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void SquareProfileWithHeightCalculationBasisHasValidAreaAndCircumference(UnitTestEvaluation evaluation)
    {
      var sut = new ProfileData
      {
        Shape            = ProfileShape.Square,
        TotalHeight      = _rnd.NextDouble(),
        PartingRatio     = _rnd.Next(101),
        CalculationBasis = ProfileCalculationBasis.Height
      };
      sut.Recalculate();
      AssertSquareProfileAreaAndCircumference(sut, evaluation);
    }


    /// <summary>
    /// A rectangle needs a width as well as an area, so Diameter is set here too; both are random
    /// in [0, 1), and the ratio is 0 to 100.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileWithAreaCalculationBasisHasValidAreaAndCircumference(UnitTestEvaluation evaluation)
    {
      var sut = new ProfileData
      {
        Shape            = ProfileShape.Rectangular,
        TotalArea        = _rnd.NextDouble(),
        CalculationBasis = ProfileCalculationBasis.Area,
        PartingRatio     = _rnd.Next(101),
        Diameter         = _rnd.NextDouble()
      };
      sut.Recalculate();
      AssertRectangleProfileAreaAndCircumference(sut, evaluation);
    }
    
    
    /// <summary>
    /// Height-basis rectangle with random height, ratio and Diameter; the helper then checks that
    /// TotalArea and Circumference agree with Diameter, TotalHeight and the two partial heights.
    /// </summary>
    [UnitTest]
    [Conditional("DEBUG")]
    static void RectangleProfileWithHeightCalculationBasisHasValidAreaAndCircumference(UnitTestEvaluation evaluation)
    {
      var sut = new ProfileData
      {
        Shape            = ProfileShape.Rectangular,
        TotalHeight      = _rnd.NextDouble(),
        CalculationBasis = ProfileCalculationBasis.Height,
        PartingRatio     = _rnd.Next(101),
        Diameter         = _rnd.NextDouble()
      };
      sut.Recalculate();
      AssertRectangleProfileAreaAndCircumference(sut, evaluation);
    }

    
    #region Assert-functions
    
    /// <summary>
    /// Passes only on exact equality with 0, with no tolerance, so a tiny rounding residue such as
    /// 1e-17 fails. A pass returns early and leaves Comment untouched; a failure replaces Comment
    /// with a single message.
    /// </summary>
    static void AssertValueIsZero(double value, string valueName, UnitTestEvaluation e)
    {
      if (value == 0)
      {
        e.Result = UnitTestResult.Passed;
        return;
      }
      e.Result  = UnitTestResult.Failed;
      e.Comment = $"Expected zero {valueName}, got '{value}'";
    }

    /// <summary>
    /// Passes only when both values are exactly 0; the names are used only to build the failure
    /// text.
    /// </summary>
    static void AssertTwoValuesAreZero(double firstValue, string firstValueName, double secondValue, string secondValueName, UnitTestEvaluation e)
    {
      if (firstValue == 0 && secondValue == 0)
      {
        e.Result = UnitTestResult.Passed;
        return;
      }

      e.Result = UnitTestResult.Failed;
      // The first message overwrites Comment, and the second is appended after a leading newline.
      // So when only the second value is nonzero, the comment starts with a newline followed by
      // that message.
      if (firstValue != 0)
      {
        e.Comment = $"Expected zero {firstValueName}, got '{firstValue}'";
      }
      if (secondValue != 0)
      {
        e.Comment += $"\nExpected zero {secondValueName}, got '{secondValue}'";
      }
    }

    /// <summary>
    /// Requires strictly positive values, so 0 fails as well as negatives, and is reported as
    /// "Expected positive ..., got '0'". Messages are built the same way as in the zero check: the
    /// first overwrites and the second is appended.
    /// </summary>
    static void AssertTwoValuesPositive(double firstValue, string firstValueName, double secondValue, string secondValueName, UnitTestEvaluation e)
    {
      if (firstValue > 0 && secondValue > 0)
      {
        e.Result = UnitTestResult.Passed;
        return;
      }

      e.Result = UnitTestResult.Failed;
      if (firstValue <= 0)
      {
        e.Comment = $"Expected positive {firstValueName}, got '{firstValue}'";
      }
      if (secondValue <= 0)
      {
        e.Comment += $"\nExpected positive {secondValueName}, got '{secondValue}'";
      }
    }

    /// <summary>
    /// Despite the helper's name, every condition is &gt;= 0, so zero lengths pass. It checks
    /// nineteen values: four scalars, seven X1/X2 pairs and Circumference. Any one negative value
    /// fails the whole evaluation.
    /// </summary>
    static void AssertPositiveLengths(ProfileData sut, UnitTestEvaluation evaluation)
    {
      if (   sut.TotalArea       >= 0
          && sut.TotalHeight     >= 0
          && sut.Diameter        >= 0
          && sut.FilletIncrement >= 0
          && sut.FilletRadius.X1 >= 0
          && sut.FilletRadius.X2 >= 0
          && sut.FilletCenterHeight.X1 >= 0
          && sut.FilletCenterHeight.X2 >= 0
          && sut.Width.X1        >= 0
          && sut.Width.X2        >= 0
          && sut.FilletInnerWidth.X1 >= 0
          && sut.FilletInnerWidth.X2 >= 0
          && sut.FilletOuterWidth.X1 >= 0
          && sut.FilletOuterWidth.X2 >= 0
          && sut.Height.X1       >= 0
          && sut.Height.X2       >= 0
          && sut.FilletLowerHeight.X1 >= 0
          && sut.FilletLowerHeight.X2 >= 0
          && sut.Circumference   >= 0)
      {
        evaluation.Result = UnitTestResult.Passed;
        return;
      }
      // On failure a fixed header is written first, and each negative property then adds its own
      // line. The list below checks the same properties in the same order as the condition above.
      evaluation.Result  = UnitTestResult.Failed;
      evaluation.Comment = "Found negative attribute of generic profile which describes length.\n";
      // Each check below matches one term of the pass condition; a property added to that
      // condition needs a matching report line here, or a failure would show only the header.
      if (sut.TotalArea < 0)
      {
        evaluation.Comment += $"{nameof(sut.TotalArea)} is {sut.TotalArea}\n";
      }
      if (sut.TotalHeight < 0)
      {
        evaluation.Comment += $"{nameof(sut.TotalHeight)} is {sut.TotalHeight}\n";
      }
      if (sut.Diameter < 0)
      {
        evaluation.Comment += $"{nameof(sut.Diameter)} is {sut.Diameter}\n";
      }
      if (sut.FilletIncrement < 0)
      {
        evaluation.Comment += $"{nameof(sut.FilletIncrement)} is {sut.FilletIncrement}\n";
      }
      if (sut.FilletRadius.X1 < 0)
      {
        // Pair members are reported as "1st" and "2nd" after the nameof of the pair, matching X1
        // and X2.
        evaluation.Comment += $"{nameof(sut.FilletRadius)} 1st is {sut.FilletRadius.X1}\n";
      }
      if (sut.FilletRadius.X2 < 0)
      {
        evaluation.Comment += $"{nameof(sut.FilletRadius)} 2nd is {sut.FilletRadius.X2}\n";
      }
      if (sut.FilletCenterHeight.X1 < 0)
      {
        evaluation.Comment +=
          $"{nameof(sut.FilletCenterHeight)} 1st is {sut.FilletCenterHeight.X1}\n";
      }
      if (sut.FilletCenterHeight.X2 < 0)
      {
        evaluation.Comment +=
          $"{nameof(sut.FilletCenterHeight)} 2nd is {sut.FilletCenterHeight.X2}\n";
      }
      if (sut.Width.X1 < 0)
      {
        evaluation.Comment += $"{nameof(sut.Width)} 1st is {sut.Width.X1}\n";
      }
      if (sut.Width.X2 < 0)
      {
        evaluation.Comment += $"{nameof(sut.Width)} 2nd is {sut.Width.X2}\n";
      }
      if (sut.FilletInnerWidth.X1 < 0)
      {
        evaluation.Comment += $"{nameof(sut.FilletInnerWidth)} 1st is {sut.FilletInnerWidth.X1}\n";
      }
      if (sut.FilletInnerWidth.X2 < 0)
      {
        evaluation.Comment += $"{nameof(sut.FilletInnerWidth)} 2nd is {sut.FilletInnerWidth.X2}\n";
      }
      if (sut.FilletOuterWidth.X1 < 0)
      {
        evaluation.Comment += $"{nameof(sut.FilletOuterWidth)} 1st is {sut.FilletOuterWidth.X1}\n";
      }
      if (sut.FilletOuterWidth.X2 < 0)
      {
        evaluation.Comment += $"{nameof(sut.FilletOuterWidth)} 2nd is {sut.FilletOuterWidth.X2}\n";
      }
      if (sut.Height.X1 < 0)
      {
        evaluation.Comment += $"{nameof(sut.Height)} 1st is {sut.Height.X1}\n";
      }
      if (sut.Height.X2 < 0)
      {
        evaluation.Comment += $"{nameof(sut.Height)} 2nd is {sut.Height.X2}\n";
      }
      if (sut.FilletLowerHeight.X1 < 0)
      {
        evaluation.Comment += $"{nameof(sut.FilletLowerHeight)} 1st is {sut.FilletLowerHeight.X1}\n";
      }
      if (sut.FilletLowerHeight.X2 < 0)
      {
        evaluation.Comment += $"{nameof(sut.FilletLowerHeight)} 2nd is {sut.FilletLowerHeight.X2}\n";
      }
      if (sut.Circumference < 0)
      {
        evaluation.Comment += $"{nameof(sut.Circumference)} is {sut.Circumference}\n";
      }
    }

    /// <summary>
    /// Uses strict comparisons, so Diameter must exceed Width, FilletInnerWidth and
    /// FilletOuterWidth in both X1 and X2; if any of these six equals Diameter the test fails.
    /// </summary>
    static void AssertDiameterTheLargestWidth(ProfileData sut, UnitTestEvaluation evaluation)
    {
      if (   sut.Diameter         > sut.Width.X1
          && sut.Diameter         > sut.Width.X2
          && sut.Diameter         > sut.FilletInnerWidth.X1
          && sut.Diameter         > sut.FilletInnerWidth.X2
          && sut.Diameter         > sut.FilletOuterWidth.X1
          && sut.Diameter         > sut.FilletOuterWidth.X2)
      {
        evaluation.Result = UnitTestResult.Passed;
        return;
      }
      evaluation.Result  = UnitTestResult.Failed;
      // The failure text lists every width larger than Diameter first, then every width equal to
      // it. For example, with Diameter 10, Width.X1 12 and FilletOuterWidth.X2 10, the comment
      // gets one "larger" line and one "equal" line.
      evaluation.Comment = "Diameter is not the largest width.\n";
      if (sut.Width.X1 > sut.Diameter)
      {
        evaluation.Comment += $"Width 1st is larger than diameter, '{sut.Width.X1}' > '{sut.Diameter}'\n";
      }
      if (sut.Width.X2 > sut.Diameter)
      {
        evaluation.Comment += $"Width 2nd is larger than diameter, '{sut.Width.X2}' > '{sut.Diameter}'\n";
      }
      if (sut.FilletInnerWidth.X1 > sut.Diameter)
      {
        evaluation.Comment += $"{nameof(sut.FilletInnerWidth)} 1st is larger than diameter, '{sut.FilletInnerWidth.X1}' "
                              + $"> '{sut.Diameter}'\n";
      }
      if (sut.FilletInnerWidth.X2 > sut.Diameter)
      {
        evaluation.Comment += $"{nameof(sut.FilletInnerWidth)} 2nd is larger than diameter, '{sut.FilletInnerWidth.X2}' "
                              + $"> '{sut.Diameter}'\n";
      }
      if (sut.FilletOuterWidth.X1 > sut.Diameter)
      {
        evaluation.Comment += $"{nameof(sut.FilletOuterWidth)} 1st is larger than diameter, '{sut.FilletOuterWidth.X1}' "
                              + $"> '{sut.Diameter}'\n";
      }
      if (sut.FilletOuterWidth.X2 > sut.Diameter)
      {
        evaluation.Comment += $"{nameof(sut.FilletOuterWidth)} 2nd is larger than diameter, '{sut.FilletOuterWidth.X2}' "
                              + $"> '{sut.Diameter}'\n";
      }
      // These equality checks cover the ties that fail the strict comparison but are not reported
      // by the "larger than" checks above.
      if (sut.Width.X1 == sut.Diameter)
      {
        evaluation.Comment += $"Width 1st is equal to diameter, '{sut.Width.X1}' > '{sut.Diameter}'\n";
      }
      if (sut.Width.X2 == sut.Diameter)
      {
        evaluation.Comment += $"Width 2nd is equal to diameter, '{sut.Width.X2}' > '{sut.Diameter}'\n";
      }
      if (sut.FilletInnerWidth.X1 == sut.Diameter)
      {
        evaluation.Comment += $"{nameof(sut.FilletInnerWidth)} 1st is equal to diameter, '{sut.FilletInnerWidth.X1}' "
                              + $"> '{sut.Diameter}'\n";
      }
      if (sut.FilletInnerWidth.X2 == sut.Diameter)
      {
        evaluation.Comment += $"{nameof(sut.FilletInnerWidth)} 2nd is equal to diameter, '{sut.FilletInnerWidth.X2}' "
                              + $"> '{sut.Diameter}'\n";
      }
      if (sut.FilletOuterWidth.X1 == sut.Diameter)
      {
        evaluation.Comment += $"{nameof(sut.FilletOuterWidth)} 1st is equal to diameter, '{sut.FilletOuterWidth.X1}' "
                              + $"> '{sut.Diameter}'\n";
      }
      if (sut.FilletOuterWidth.X2 == sut.Diameter)
      {
        evaluation.Comment += $"{nameof(sut.FilletOuterWidth)} 2nd is equal to diameter, '{sut.FilletOuterWidth.X2}' "
                              + $"> '{sut.Diameter}'\n";
      }
    }

    /// <summary>
    /// Compares the sum with ==, so Recalculate must produce partial heights whose floating sum
    /// matches TotalHeight bit for bit. For example, 0.1 + 0.2 against a TotalHeight of 0.3 would
    /// fail.
    /// </summary>
    static void AssertTotalHeightEqualToSumOfHeight1stAnd2nd(ProfileData p, UnitTestEvaluation e)
    {
      if (p.TotalHeight == p.Height.X1 + p.Height.X2)
      {
        e.Result = UnitTestResult.Passed;
        return;
      }

      e.Result  = UnitTestResult.Failed;
      // The failure text gives TotalHeight, both partial heights and their sum, so the size of the
      // discrepancy can be read directly from the evaluation.
      e.Comment = $"TotalHeight is not equal to the sum of Height 1st" +
                  $"and Height 2nd.\n" +
                  $"{nameof(p.TotalHeight)}: '{p.TotalHeight}'\n" +
                  $"Height 1st: '{p.Height.X1}'\t" +
                  $"Height 2nd: '{p.Height.X2}'\n" +
                  $"Expected {p.TotalHeight}, got {p.Height.X1 + p.Height.X2}";
    }

    /// <summary>
    /// The remainder of each fillet radius divided by FilletIncrement must be exactly 0. For
    /// example, a radius of 7.5 with an increment of 2.5 leaves 0 and passes, while 7 with the same
    /// increment leaves 2 and fails.
    /// </summary>
    static void AssertFilletRadiusModuloFilletIncrementIsZero(ProfileData p, UnitTestEvaluation e)
    {
      var expectZero1st = p.FilletRadius.X1 % p.FilletIncrement;
      var expectZero2nd = p.FilletRadius.X2 % p.FilletIncrement;

      if (expectZero1st == 0 && expectZero2nd == 0)
      {
        e.Result = UnitTestResult.Passed;
        return;
      }
      e.Result  = UnitTestResult.Failed;
      // After the header, the remainder of each failing radius is appended, so the comment shows
      // how far each radius is from a multiple of the increment.
      e.Comment = $"{nameof(p.FilletRadius)} % {nameof(p.FilletIncrement)} is not zero.\nSpecifically:\n";
      if (expectZero1st != 0)
      {
        e.Comment += $"{nameof(p.FilletRadius)}1st % " +
                     $"{nameof(p.FilletIncrement)} is '{expectZero1st}'";
      }
      if (expectZero2nd != 0)
      {
        e.Comment += $"{nameof(p.FilletRadius)}2nd % " +
                     $"{nameof(p.FilletIncrement)} is '{expectZero2nd}'";
      }
    }

    /// <summary>
    /// Checks a circle in the scale of Diameter: TotalArea is multiplied by 100 and Circumference
    /// by 10 before comparing, in line with a factor of 10 in length and 10² in area. Diameter
    /// itself is compared without scaling.
    /// </summary>
    static void AssertCircularAreaCircumferenceAndDiameter(ProfileData p, UnitTestEvaluation evaluation)
    {
      var totalArea = p.TotalArea * 100;
      var circumference = p.Circumference * 10;


      // The radius is recovered from the scaled area as sqrt(A/π). For example, TotalArea 0.5
      // gives A 50, r ≈ 3.9894, an expected Diameter ≈ 7.9788 and an expected scaled circumference
      // ≈ 25.066, so Circumference itself should be ≈ 2.5066.
      var r = Function.Sqrt(totalArea / Math.PI);
      var expectedDiameter = 2 * r;
      var expectedCircumference = 2 * Math.PI * r;
      // π·r² is rebuilt from the r just derived from totalArea, so for 50 it returns 50 again up
      // to floating rounding, and it is compared against that same scaled value.
      var expectedTotalArea = Math.PI * Function.Pow(r, 2);


      // All three comparisons go through Function.IsApproxEqual with a tolerance of 1e-6 rather
      // than exact equality.
      var diameterValid = Function.IsApproxEqual(expectedDiameter, p.Diameter, 1e-6);
      var circumferencedValid = Function.IsApproxEqual(expectedCircumference, circumference, 1e-6);
      var totalAreaValid = Function.IsApproxEqual(expectedTotalArea, totalArea, 1e-6);
      if (diameterValid && circumferencedValid && totalAreaValid)
      {
        evaluation.Result = UnitTestResult.Passed;
        return;
      }
      evaluation.Result = UnitTestResult.Failed;
      // A header line comes first, then one PropertyValueComment line for each value outside the
      // tolerance.
      evaluation.Comment = $"Error in circular profile's attributes";
      if (!diameterValid)
      {
        evaluation.Comment += "\n";
        evaluation.Comment += PropertyValueComment($"{nameof(p.Diameter)}", expectedDiameter, p.Diameter);
      }
      if (!circumferencedValid)
      {
        evaluation.Comment += "\n";
        evaluation.Comment += PropertyValueComment(nameof(p.Circumference), expectedCircumference, p.Circumference);
      }
      if (!totalAreaValid)
      {
        evaluation.Comment += "\n";
        evaluation.Comment += PropertyValueComment(nameof(p.TotalArea), expectedTotalArea, p.TotalArea);
      }
    }

    /// <summary>
    /// For a square, Diameter is taken as the side length. Area must be the side squared and
    /// circumference four sides, both within 1e-6 after scaling.
    /// </summary>
    static void AssertSquareProfileAreaAndCircumference(ProfileData sut, UnitTestEvaluation evaluation)
    {
      // Dividing by 10 brings Diameter to the scale of TotalArea and Circumference. For example,
      // Diameter 20 gives a side of 2, an expected area of 4 and an expected circumference of 8.
      var D = sut.Diameter / 10;
      var expectedTotalArea = Function.Pow(D, 2);
      var expectedCircumference = 4 * D;
      
      
      var totalAreaValid = Function.IsApproxEqual(expectedTotalArea, sut.TotalArea, 1e-6);
      var circumferenceValid = Function.IsApproxEqual(expectedCircumference, sut.Circumference, 1e-6);
      if (totalAreaValid && circumferenceValid)
      {
        evaluation.Result = UnitTestResult.Passed;
        return;
      }
      
      // On failure the header is followed by one line for each value outside the tolerance, built
      // by PropertyValueComment.
      evaluation.Result = UnitTestResult.Failed;
      evaluation.Comment = $"Error in square profile's attributes";
      if (!totalAreaValid)
      {
        evaluation.Comment += "\n";
        evaluation.Comment += PropertyValueComment($"{nameof(sut.TotalArea)}", expectedTotalArea, sut.TotalArea);
      }
      if (!circumferenceValid)
      {
        evaluation.Comment += "\n";
        evaluation.Comment += PropertyValueComment($"{nameof(sut.Circumference)}", expectedCircumference, sut.Circumference);
      }

    }

    /// <summary>
    /// For a rectangle, Diameter is the width and TotalHeight the height, all divided by 10 to
    /// match the scale of TotalArea and Circumference.
    /// </summary>
    static void AssertRectangleProfileAreaAndCircumference(ProfileData p, UnitTestEvaluation evaluation)
    {
      var D =  p.Diameter      / 10;
      var H =  p.TotalHeight   / 10;
      var h1 = p.Height.X1     / 10;
      var h2 = p.Height.X2     / 10;

      // Example: Diameter 30, TotalHeight 20, Height.X1 12 and Height.X2 8 give D 3, H 2, h1 1.2
      // and h2 0.8, so the expected area is 6 and the expected circumference is 2·(1.2 + 0.8) +
      // 2·3 = 10.
      var expectedTotalArea    = D * H;
      // The circumference uses h1 + h2 while the area uses H; the two agree only when TotalHeight
      // equals the sum of the partial heights, which the separate sum tests check exactly.
      var expectedCircumference = 2 * (h1 + h2) + 2 * D;


      // Both comparisons use Function.IsApproxEqual with a tolerance of 1e-6.
      var totalAreaValid = Function.IsApproxEqual(expectedTotalArea, p.TotalArea, 1e-6);
      var circumferenceValid = Function.IsApproxEqual(expectedCircumference, p.Circumference, 1e-6);
      if (totalAreaValid && circumferenceValid)
      {
        evaluation.Result = UnitTestResult.Passed;
        return;
      }
      evaluation.Result = UnitTestResult.Failed;
      evaluation.Comment = $"Error in rectangle profile's attributes";
      if (!totalAreaValid)
      {
        evaluation.Comment += "\n";
        evaluation.Comment += PropertyValueComment($"{nameof(p.TotalArea)}", expectedTotalArea, p.TotalArea);
      }
      if (!circumferenceValid)
      {
        evaluation.Comment += "\n";
        evaluation.Comment += PropertyValueComment($"{nameof(p.Circumference)}", expectedCircumference, p.Circumference);
      }
    }

    /// <summary>
    /// Formats a single "name: expected 'x', got 'y'." line. Both values are taken as object and
    /// rendered by string interpolation, so numbers appear in the current culture's default format.
    /// </summary>
    static string PropertyValueComment(string name, object expectedValue, object realValue) =>
      $"{name}: expected '{expectedValue}', got '{realValue}'.";
    
    #endregion
  }
}
