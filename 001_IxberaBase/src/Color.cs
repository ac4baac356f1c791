/*
 * Immutable RGBA color kept as four bytes, with read-only views as 0..1 fractions and as hue,
 * chroma, lightness, luma and saturation measures. The From* builders clamp their inputs, pick a
 * chroma sector through HexagonToCircle, then add a gray offset with the clamping + operator, so
 * each result is quantized to bytes twice. FindDifferentHue picks the middle of the widest gap
 * between the hues of a set of colors. Arithmetic operators work on fractions and clamp back to
 * 0..1, and Serialize and Deserialize move the four bytes in R, G, B, A order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Ixbera.Base.Math;
using Ixbera.Base.Quality;

namespace Ixbera.Base {
    /// <summary>
    /// The struct stores 32 bits per color and the algorithms are slow!
    /// </summary>
    public struct Color : IComparable<Color>, IEquatable<Color> {
        /// <summary>
        /// Byte channels 0..255 are the only state; every Double input is clamped and truncated
        /// into them.
        /// </summary>
        private readonly Byte _R;
        private readonly Byte _G;
        private readonly Byte _B;
        private readonly Byte _A;

        #region Public Properties

        public Byte R => _R;

        public Byte G => _G;

        public Byte B => _B;

        public Byte A => _A;

        /// <summary>
        /// Channel as a fraction of 255, e.g. 128 gives about 0.502; the hue and saturation
        /// measures below all work on these fractions.
        /// </summary>
        public Double Rf => _R / 255.0;

        public Double Gf => _G / 255.0;

        public Double Bf => _B / 255.0;

        public Double Af => _A / 255.0;

        /// <summary>
        /// Hue as a fraction of a full turn in 0..1, found from whichever channel is largest; red
        /// is 0, green 1/3 and blue 2/3. E.g. blue (0, 0, 255) takes the Bf branch: (0 - 0) / 1 + 4
        /// = 4, and 4 / 6 ≈ 0.667.
        /// </summary>
        public Double Hue {
            get {
                double m;

                // Grays have no hue, so 0 is returned before any division by a zero chroma.
                if (Chroma == 0) {
                    m = 0;
                }
                else if (ToReal3().ComponentMax == Rf) {
                    // When G is below B the term is negative, so adding 6 keeps the result in
                    // 0..1, e.g. (255, 0, 128): (0 - 0.502) / 1 + 6 = 5.498, and 5.498 / 6 ≈
                    // 0.916.
                    m = ((Gf - Bf) / Chroma + ((Gf < Bf) ? 6 : 0)) / 6;
                }
                else if (ToReal3().ComponentMax == Gf) {
                    m = ((Bf - Rf) / Chroma + 2) / 6;
                }
                else if (ToReal3().ComponentMax == Bf) {
                    m = ((Rf - Gf) / Chroma + 4) / 6;
                }
                else {
                    m = 0;
                }

                return m;
            }
        }

        /// <summary>
        /// Max minus min of the RGB fractions; alpha is ignored and any gray gives 0.
        /// </summary>
        public Double Chroma => ToReal3().ComponentMax - ToReal3().ComponentMin;

        public Double Intensity => (Rf + Gf + Bf) / 3.0;

        public Double Value => ToReal3().ComponentMax;

        public Double Lightness => (ToReal3().ComponentMin + ToReal3().ComponentMax) / 2.0;

        /// <summary>
        /// Rec. 709 luma weights applied directly to the stored channel fractions; FromHCY uses the
        /// same weights.
        /// </summary>
        public Double LumaSRGB => 0.2126 * Rf + 0.7152 * Gf + 0.0722 * Bf;

        /// <summary>
        /// Rec. 601 broadcast luma weights on the same fractions.
        /// </summary>
        public Double LumaNTSC => 0.299 * Rf + 0.587 * Gf + 0.114 * Bf;

        /// <summary>
        /// Black has Value 0, so the guard avoids dividing by zero.
        /// </summary>
        public Double SaturationHSV => (Value == 0) ? 0.0 : Chroma / Value;

        /// <summary>
        /// Chroma is 0 whenever lightness is 0 or 1, so this guard also keeps the denominator 1 -
        /// |2L - 1| from reaching zero.
        /// </summary>
        public Double SaturationHSL => (Chroma == 0) ? 0.0 : Chroma / (1.0 - Function.Abs(2.0 * Lightness - 1.0));

        /// <summary>
        /// Intensity 0 means black; the guard returns 0 instead of dividing by it.
        /// </summary>
        public Double SaturationHSI => (Intensity == 0) ? 0.0 : 1.0 - ToReal3().ComponentMin / Intensity;

        #endregion
        #region Public Properties, Virtual Color Array

        /// <summary>
        /// Lowercase two-digit hex per channel without alpha, e.g. Orange gives #ff7f00;
        /// FromHexCode reads this form back.
        /// </summary>
        public String HexCodeRGB => "#" + R.ToString("x2") + G.ToString("x2") + B.ToString("x2");

        /// <summary>
        /// Same as HexCodeRGB with the alpha byte appended, the nine-character form FromHexCode
        /// accepts.
        /// </summary>
        public String HexCodeRGBA => "#" + R.ToString("x2") + G.ToString("x2") + B.ToString("x2") + A.ToString("x2");

        #endregion
        #region Public Properties, Virtual Real Array

        /// <summary>
        /// Index 0 to 3 returns R, G, B, A as fractions in 0..1; any other index throws
        /// ArgumentException.
        /// </summary>
        public Double this[Int32 index] {
            get {
                switch (index) {
                    case 0:
                        return Rf;

                    case 1:
                        return Gf;

                    case 2:
                        return Bf;

                    case 3:
                        return Af;

                    default:
                        throw new ArgumentException();
                }
            }
        }

        /// <summary>
        /// Clear has zero alpha; Opaque and White are the same value.
        /// </summary>
        public static Color Clear => new Color(0, 0, 0, 0);

        public static Color Opaque => new Color(255, 255, 255, 255);

        public static Color Black => new Color(0, 0, 0, 255);

        public static Color White => new Color(255, 255, 255, 255);

        /// <summary>
        /// 127 is also what the Double constructor gives for 0.5, since it truncates 127.5.
        /// </summary>
        public static Color Gray => new Color(127, 127, 127, 255);

        public static Color Blue => new Color(000, 000, 255, 255);

        public static Color Green => new Color(000, 255, 000, 255);

        public static Color Cyan => new Color(000, 255, 255, 255);

        public static Color Magenta => new Color(255, 000, 255, 255);

        public static Color Pink => new Color(255, 000, 127, 255);

        public static Color Yellow => new Color(255, 255, 000, 255);

        public static Color Orange => new Color(255, 127, 000, 255);

        public static Color Red => new Color(255, 000, 000, 255);

        #endregion
        #region Public Methods

        /// <summary>
        /// Channel-by-channel byte equality, consistent with the == operator and GetHashCode.
        /// </summary>
        public Boolean Equals(Color other) => R.Equals(other.R) && G.Equals(other.G) && B.Equals(other.B) && A.Equals(other.A);

        public override Boolean Equals(Object other) => other is Color c && Equals(c);

        /// <summary>
        /// Orders only when all four channels agree in direction: -1 if every channel is strictly
        /// smaller, 1 if every channel is strictly larger, else 0. Mixed colors such as Red and
        /// Blue therefore compare as 0 while Equals reports them different.
        /// </summary>
        public Int32 CompareTo(Color other) {
            if (R.CompareTo(other.R) < 0 && G.CompareTo(other.G) < 0 && B.CompareTo(other.B) < 0 && A.CompareTo(other.A) < 0) {
                return -1;
            }
            if (R.CompareTo(other.R) > 0 && G.CompareTo(other.G) > 0 && B.CompareTo(other.B) > 0 && A.CompareTo(other.A) > 0) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Any non-Color argument, null included, throws ArgumentException.
        /// </summary>
        public Int32 CompareTo(Object other) {
            if (other is Color c) {
                return CompareTo(c);
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Multiply-by-397-and-xor mix of the four channel hashes, so equal colors hash alike.
        /// </summary>
        public override int GetHashCode() => ((R.GetHashCode() * 397 ^ G.GetHashCode()) * 397 ^ B.GetHashCode()) * 397 ^ A.GetHashCode();

        public override String ToString() => String.Format("(R={0}, G={1}, B={2}, A={3})", R, G, B, A);

        #endregion
        #region Public Methods, Virtual Instance

        /// <summary>
        /// Each Make* keeps this color's hue and HSL saturation and sets a fixed lightness from 0.2
        /// to 0.8; alpha is not passed, so the result is always opaque. Grays keep saturation 0 and
        /// only change brightness.
        /// </summary>
        public Color MakeDarkest => FromHSL(Hue, SaturationHSL, 0.2);

        public Color MakeDarker => FromHSL(Hue, SaturationHSL, 0.3);

        public Color MakeDark => FromHSL(Hue, SaturationHSL, 0.4);

        public Color MakeNeutral => FromHSL(Hue, SaturationHSL, 0.5);

        public Color MakeLight => FromHSL(Hue, SaturationHSL, 0.6);

        public Color MakeLighter => FromHSL(Hue, SaturationHSL, 0.7);

        public Color MakeLightest => FromHSL(Hue, SaturationHSL, 0.8);

        /// <summary>
        /// Copies with one byte channel replaced; the struct itself is never modified.
        /// </summary>
        public Color ModR(Byte value) => new Color(value, G, B, A);

        public Color ModG(Byte value) => new Color(R, value, B, A);

        public Color ModB(Byte value) => new Color(R, G, value, A);

        public Color ModA(Byte value) => new Color(R, G, B, value);

        /// <summary>
        /// Array and vector forms list channels in R, G, B, A order; the three-component forms drop
        /// alpha.
        /// </summary>
        public Byte[] ToByteArray() => new[] { R, G, B, A };

        public Double[] ToRealArray() => new[] { Rf, Gf, Bf, Af };

        public Natural3 ToNatural3() => new Natural3(R, G, B);

        public Natural4 ToNatural4() => new Natural4(R, G, B, A);

        public Integer3 ToInteger3() => new Integer3(R, G, B);

        public Integer4 ToInteger4() => new Integer4(R, G, B, A);

        public Real3 ToReal3() => new Real3(Rf, Gf, Bf);

        public Real4 ToReal4() => new Real4(Rf, Gf, Bf, Af);

        #endregion
        #region Public Methods, Virtual Static

        /// <summary>
        /// Returns a hue in 0..1 far from all the given colors' hues: hues are sorted, the gap from
        /// each to the next is measured around the circle, and the middle of the widest gap is
        /// returned. Null or empty input gives 0. E.g. red (0) and green (1/3): gaps are 1/3 and,
        /// wrapping, 2/3 from green back to red, so the result is 1/3 + 1/3 = 2/3, blue.
        /// </summary>
        public static Double FindDifferentHue(IEnumerable<Color> colors) {
            if (colors == null || colors.Count() == 0) {
                return 0;
            }
            if (colors.Count() == 1) {
                // A single hue has no other hue to measure against, so the opposite hue is
                // returned directly, e.g. red 0 gives 0.5 as the test below expects.
                return (colors.First().Hue + 0.5).Repeat(0, 1);
            }
            var hues = colors.Select(c => c.Hue).OrderBy(h => h).ToArray();
            // Index of the next hue, wrapping from the last back to the first.
            Func<Int32, Double> next = (i) => {
                return hues[((Int64) (i + 1)).Repeat(0, hues.Length)];
            };
            // Gaps are wrapped into 0..1 so the step from the largest hue back to the smallest is
            // measured forward across 0; identical hues give a gap of 0.
            var sorted = hues.Select((h, i) => new {
                Length = (next(i) - h).Repeat(0, 1),
                Index = i
            }).OrderBy(t => t.Length).ToArray();
            // Sorting is stable, so among equal widest gaps the one starting at the highest hue
            // index wins.
            var longest = sorted.Last();
            return (hues[longest.Index] + longest.Length / 2.0).Repeat(0, 1);
        }

        /// <summary>
        /// Accepts #RGB, #RGBA, #RRGGBB and #RRGGBBAA hex in either letter case; null or empty
        /// throws ArgumentException, and a missing leading #, any other length or a non-hex digit
        /// throws FormatException.
        /// </summary>
        public static Color FromHexCode(String code) {
            if (String.IsNullOrEmpty(code)) {
                throw new ArgumentException();
            }
            if (code.IndexOf('#') != 0) {
                throw new FormatException();
            }
            // Short forms repeat each digit, e.g. #f80 gives (255, 136, 0) since 15 * 16 + 15 =
            // 255 and 8 * 16 + 8 = 136; alpha is 255 here.
            if (code.Length == 4) {
                if (TryParseByte(code.Substring(1, 1), out var r) && TryParseByte(code.Substring(2, 1), out var g) && TryParseByte(code.Substring(3, 1), out var b)) {
                    return new Color((Byte) (r * 16 + r), (Byte) (g * 16 + g), (Byte) (b * 16 + b), (Byte) 255);
                }
                throw new FormatException();
            }
            if (code.Length == 5) {
                if (TryParseByte(code.Substring(1, 1), out var r) && TryParseByte(code.Substring(2, 1), out var g) && TryParseByte(code.Substring(3, 1), out var b) && TryParseByte(code.Substring(4, 1), out var a)) {
                    return new Color((Byte) (r * 16 + r), (Byte) (g * 16 + g), (Byte) (b * 16 + b), (Byte) (a * 16 + a));
                }
                throw new FormatException();
            }
            if (code.Length == 7) {
                if (TryParseByte(code.Substring(1, 2), out var r) && TryParseByte(code.Substring(3, 2), out var g) && TryParseByte(code.Substring(5, 2), out var b)) {
                    return new Color(r, g, b, (Byte) 255);
                }
                throw new FormatException();
            }
            if (code.Length == 9) {
                if (TryParseByte(code.Substring(1, 2), out var r) && TryParseByte(code.Substring(3, 2), out var g) && TryParseByte(code.Substring(5, 2), out var b) && TryParseByte(code.Substring(7, 2), out var a)) {
                    return new Color(r, g, b, a);
                }
                throw new FormatException();
            }
            throw new FormatException();
        }

        /// <summary>
        /// Byte and Double overloads map straight to the matching constructors; Double channels are
        /// clamped to 0..1.
        /// </summary>
        public static Color FromRGB(Byte red, Byte green, Byte blue, Byte alpha = 255) => new Color(red, green, blue, alpha);

        public static Color FromRGB(Double red, Double green, Double blue, Double alpha = 1.0) => new Color(red, green, blue, alpha);

        /// <summary>
        /// Hue, chroma and sRGB luma, all clamped to 0..1: a pure-hue color of the given chroma is
        /// built, then a gray offset shifts its luma toward the target. The offset color goes
        /// through the clamping constructor, so a negative offset is clamped to 0 and adds nothing.
        /// </summary>
        public static Color FromHCY(Double hue, Double chroma, Double luma, Double alpha = 1.0) {
            var h = hue.Max(0.0).Min(1.0);
            var c = chroma.Max(0.0).Min(1.0);
            var y = luma.Max(0.0).Min(1.0);
            var m = h * 6.0;
            var x = c * (1.0 - Function.Abs(m % 2.0 - 1.0));
            var color = HexagonToCircle(m, c, x, alpha);
            // Luma is measured on the already byte-quantized hexagon color.
            var offset = y - (0.2126f * color.Rf + 0.7152f * color.Gf + 0.0722f * color.Bf);
            var adjusted = color + new Color(offset, offset, offset, 0);
            return adjusted;
        }

        /// <summary>
        /// HSI: chroma c = 3 * i * s / (1 + t) from the sector position t, and the gray offset is i
        /// * (1 - s), e.g. s = 0 gives c = 0 and a gray of intensity i.
        /// </summary>
        public static Color FromHSI(Double hue, Double saturation, Double intensity, Double alpha = 1.0) {
            var h = hue.Max(0.0).Min(1.0);
            var s = saturation.Max(0.0).Min(1.0);
            var i = intensity.Max(0.0).Min(1.0);
            var m = h * 6.0;
            var t = 1.0 - Function.Abs(m % 2.0 - 1.0);
            var c = 3.0 * i * s / (1.0 + t);
            var x = c * t;
            var color = HexagonToCircle(m, c, x, alpha);
            var offset = i * (1.0 - s);
            var adjusted = color + new Color(offset, offset, offset, 0);
            return adjusted;
        }

        /// <summary>
        /// HSL: c = (1 - |2l - 1|) * s and offset l - c / 2. E.g. (0, 1, 0.5) gives c = 1, x = 0,
        /// sector 0, so (1, 0, 0) red with offset 0; (0, 0, 0.5) gives c = 0 and offset 0.5, which
        /// truncates to 127 and matches Gray.
        /// </summary>
        public static Color FromHSL(Double hue, Double saturation, Double lightness, Double alpha = 1.0) {
            var h = hue.Max(0.0).Min(1.0);
            var s = saturation.Max(0.0).Min(1.0);
            var l = lightness.Max(0.0).Min(1.0);
            var m = h * 6.0;
            var c = (1.0 - Function.Abs(2.0 * l - 1.0)) * s;
            var x = c * (1.0 - Function.Abs(m % 2.0 - 1.0));
            var color = HexagonToCircle(m, c, x, alpha);
            var offset = l - c / 2.0;
            var adjusted = color + new Color(offset, offset, offset, 0);
            return adjusted;
        }

        /// <summary>
        /// HSV: c = v * s and offset v - c, e.g. (any hue, 0, 1) gives c = 0 and offset 1, which is
        /// white.
        /// </summary>
        public static Color FromHSV(Double hue, Double saturation, Double value, Double alpha = 1.0) {
            var h = hue.Max(0.0).Min(1.0);
            var s = saturation.Max(0.0).Min(1.0);
            var v = value.Max(0.0).Min(1.0);
            var m = h * 6.0;
            var c = v * s;
            var x = c * (1.0 - Function.Abs(m % 2.0 - 1.0));
            var color = HexagonToCircle(m, c, x, alpha);
            var offset = v - c;
            var adjusted = color + new Color(offset, offset, offset, 0);
            return adjusted;
        }

        /// <summary>
        /// Alpha is fixed at 1.0, fully opaque.
        /// </summary>
        public static Color FromReal3(Real3 vector) => new Color(vector.R, vector.G, vector.B, 1.0);

        public static Color FromReal4(Real4 vector) => new Color(vector.R, vector.G, vector.B, vector.A);

        /// <summary>
        /// Blends the two colors as Real4 vectors through Function.Lerp at t and converts back with
        /// the clamping Real4 conversion.
        /// </summary>
        public static Color Mix(Color c1, Color c2, Double t) => (Color) Function.Lerp(c1.ToReal4(), c2.ToReal4(), t, true);

        /// <summary>
        /// Parses one or two hex digits with no prefix, independent of the current culture.
        /// </summary>
        private static Boolean TryParseByte(String text, out Byte value) => Byte.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture.NumberFormat, out value);

        /// <summary>
        /// Translate points in chroma-hue space to points in red, green, blue space.
        /// </summary>
        /// <param name="t">The hue turns along the six facets of a hexagon.</param>
        /// <param name="c">The radial distance from the origin.</param>
        /// <param name="x">The remaining distance from adjacent facimg to the chroma-hue point.</param>
        /// <param name="a">The opacity or alpha.</param>
        /// <returns>A color with red, green, blue, and alpha channels.</returns>
        private static Color HexagonToCircle(Double t, Double c, Double x, Double a) {
            // Each unit of t is one sixth of the hue circle; the largest channel gets c, the
            // second x and the third 0. Boundaries fall to the lower sector, e.g. t = 1 with x = c
            // gives yellow.
            if (0.0 <= t && t <= 1.0) {
                return new Color(c, x, 0.0, a);
            }
            if (1.0 < t && t <= 2.0) {
                return new Color(x, c, 0.0, a);
            }
            if (2.0 < t && t <= 3.0) {
                return new Color(0.0, c, x, a);
            }
            if (3.0 < t && t <= 4.0) {
                return new Color(0.0, x, c, a);
            }
            if (4.0 < t && t <= 5.0) {
                return new Color(x, 0.0, c, a);
            }
            if (5.0 < t && t <= 6.0) {
                return new Color(c, 0.0, x, a);
            }
            // Only a t outside 0..6 reaches this fallback; the From* builders clamp hue first.
            return Opaque;
        }

        #endregion
        #region Operators

        /// <summary>
        /// All arithmetic works on 0..1 fractions, alpha included, and clamps each channel back
        /// through the Double constructor, e.g. Red + Red stays (255, 0, 0, 255).
        /// </summary>
        public static Color operator +(Color c1, Color c2) => new Color(c1.Rf + c2.Rf, c1.Gf + c2.Gf, c1.Bf + c2.Bf, c1.Af + c2.Af);

        public static Color operator -(Color c1, Color c2) => new Color(c1.Rf - c2.Rf, c1.Gf - c2.Gf, c1.Bf - c2.Bf, c1.Af - c2.Af);

        public static Color operator *(Color c1, Color c2) => new Color(c1.Rf * c2.Rf, c1.Gf * c2.Gf, c1.Bf * c2.Bf, c1.Af * c2.Af);

        public static Color operator *(Color c, Double s) => new Color(c.Rf * s, c.Gf * s, c.Bf * s, c.Af * s);

        public static Color operator *(Double s, Color c) => c * s;

        public static Color operator /(Color c1, Color c2) => new Color(c1.Rf / c2.Rf, c1.Gf / c2.Gf, c1.Bf / c2.Bf, c1.Af / c2.Af);

        public static Color operator /(Color c, Double s) => new Color(c.Rf / s, c.Gf / s, c.Bf / s, c.Af / s);

        /// <summary>
        /// These follow CompareTo, so c1 &lt;= c2 also holds whenever the channels move in
        /// different directions.
        /// </summary>
        public static Boolean operator <(Color c1, Color c2) => c1.CompareTo(c2) < 0;

        public static Boolean operator >(Color c1, Color c2) => c1.CompareTo(c2) > 0;

        public static Boolean operator <=(Color c1, Color c2) => c1.CompareTo(c2) <= 0;

        public static Boolean operator >=(Color c1, Color c2) => c1.CompareTo(c2) >= 0;

        /// <summary>
        /// Compares the fractions derived from the bytes, which match exactly when the bytes do.
        /// </summary>
        public static Boolean operator ==(Color c1, Color c2) => c1.Rf == c2.Rf && c1.Gf == c2.Gf && c1.Bf == c2.Bf && c1.Af == c2.Af;

        public static Boolean operator !=(Color c1, Color c2) => !(c1 == c2);

        /// <summary>
        /// Integer and natural vectors are read as 0..255 channels and scaled to fractions; values
        /// outside that range clamp.
        /// </summary>
        public static implicit operator Color(Integer4 vector) => new Color(vector.N1 / 255.0, vector.N2 / 255.0, vector.N3 / 255.0, vector.N4 / 255.0);

        public static implicit operator Color(Natural4 vector) => new Color(vector.N1 / 255.0, vector.N2 / 255.0, vector.N3 / 255.0, vector.N4 / 255.0);

        public static implicit operator Color(Real4 vector) => new Color(vector.X1, vector.X2, vector.X3, vector.X4);

        #endregion
        #region Sequence

        /// <summary>
        /// Reads four bytes in the order Serialize writes them: R, G, B, A.
        /// </summary>
        public static void Deserialize(BinaryReader reader, out Color instance) {
            var red = reader.ReadByte();
            var green = reader.ReadByte();
            var blue = reader.ReadByte();
            var alpha = reader.ReadByte();
            instance = new Color(red, green, blue, alpha);
        }

        public static void Serialize(BinaryWriter writer, Color instance) {
            writer.Write(instance.R);
            writer.Write(instance.G);
            writer.Write(instance.B);
            writer.Write(instance.A);
        }

        #endregion
        #region Construction

        public Color(Byte r, Byte g, Byte b, Byte a = 255) {
            _R = r;
            _G = g;
            _B = b;
            _A = a;
        }

        /// <summary>
        /// Each fraction is clamped to 0..1, scaled by 255 and truncated, e.g. 0.5 becomes 127 and
        /// 1.0 becomes 255.
        /// </summary>
        public Color(Double rf, Double gf, Double bf, Double af = 1.0) {
            _R = (Byte) (Function.Clamp(rf, 0, 1) * 255);
            _G = (Byte) (Function.Clamp(gf, 0, 1) * 255);
            _B = (Byte) (Function.Clamp(bf, 0, 1) * 255);
            _A = (Byte) (Function.Clamp(af, 0, 1) * 255);
        }

        /// <summary>
        /// Exactly four elements in R, G, B, A order are required; any other length throws
        /// ArgumentException.
        /// </summary>
        public Color(Byte[] components) {
            if (components.Length == 4) {
                _R = components[0];
                _G = components[1];
                _B = components[2];
                _A = components[3];
            }
            else {
                throw new ArgumentException();
            }
        }

        public Color(Double[] components) {
            if (components.Length == 4) {
                _R = (Byte) (Function.Clamp(components[0], 0, 1) * 255);
                _G = (Byte) (Function.Clamp(components[1], 0, 1) * 255);
                _B = (Byte) (Function.Clamp(components[2], 0, 1) * 255);
                _A = (Byte) (Function.Clamp(components[3], 0, 1) * 255);
            }
            else {
                throw new ArgumentException();
            }
        }

        #endregion
        #region Unit Test

        /// <summary>
        /// The DEBUG condition drops calls to these tests from builds without that symbol; each
        /// checks FindDifferentHue against an expected hue.
        /// </summary>
        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestDifferentHueOfColorRed(UnitTestEvaluation evaluation) {
            var colors = new[] { new Color(255, 000, 000, 255) };
            AssertDifferentHue(0.5, FindDifferentHue(colors), evaluation);
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestDifferentHueOfColorBlue(UnitTestEvaluation evaluation) {
            var colors = new[] { new Color(000, 000, 255, 255) };
            // Blue has hue 2/3, so its opposite wraps to 2/3 + 1/2 - 1 = 1/6.
            AssertDifferentHue(0.166666666666667, FindDifferentHue(colors), evaluation);
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestDifferentHueOfColorGreen(UnitTestEvaluation evaluation) {
            var colors = new[] { new Color(000, 255, 000, 255) };
            AssertDifferentHue(0.833333333333333, FindDifferentHue(colors), evaluation);
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestDifferentHueOfTwoColors(UnitTestEvaluation evaluation) {
            var colors = new[] { new Color(54, 255, 32, 255), new Color(32, 255, 110, 255) };
            AssertDifferentHue(0.4626307922272045, FindDifferentHue(colors), evaluation);
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestDifferentHueOfThreeColors(UnitTestEvaluation evaluation) {
            var colors = new[] { new Color(255, 000, 000, 255), new Color(191, 255, 000, 255), new Color(255, 000, 34, 255) };
            AssertDifferentHue(0.384640522875817, FindDifferentHue(colors), evaluation);
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestDifferentHueOfFourColors(UnitTestEvaluation evaluation) {
            var colors = new[] { new Color(54, 255, 32, 255), new Color(32, 255, 110, 255), new Color(32, 255, 144, 255), new Color(65, 255, 208, 255) };
            AssertDifferentHue(0.429059476044371, FindDifferentHue(colors), evaluation);
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestDifferentHueOfFiveColors(UnitTestEvaluation evaluation) {
            var colors = new[] { new Color(255, 115, 000, 255), new Color(255, 247, 000, 255), new Color(000, 255, 132, 255), new Color(255, 000, 68, 255), new Color(255, 000, 13, 255) };
            AssertDifferentHue(0.2679738562091505, FindDifferentHue(colors), evaluation);
        }

        /// <summary>
        /// Passes when the values fall within the 0.000001 tolerance of Function.IsApproxEqual, and
        /// otherwise records both values in the comment.
        /// </summary>
        private static void AssertDifferentHue(Double expected, Double actual, UnitTestEvaluation evaluation) {
            if (Function.IsApproxEqual(expected, actual, 0.000001)) {
                evaluation.Result = UnitTestResult.Passed;
            }
            else {
                evaluation.Result = UnitTestResult.Failed;
                evaluation.Comment = String.Format("Expected: {0}, Actual: {1}", expected, actual);
            }
        }

        #endregion
    }
}
