/*
 * Loads expected profile values from text files picked in a file dialog, one profile per file, and
 * rebuilds each profile through ProfileDataFactory. It then recalculates each profile and logs
 * whether every recalculated property matches the loaded one. The constructor turns each readable
 * file into a key-to-value map. Run moves ProfileIndex across those maps. Every public getter
 * reads the map at ProfileIndex, so GetProfile and EqualProperties both work on the profile Run
 * has selected. Mismatches are formatted by CommentEntry into a summary that is logged as a
 * warning. Unreadable files are logged and skipped, but a malformed line makes the constructor
 * throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main;
using Ixbera.Main.Design;

namespace Ixbera.Interop.Geometry.Design
{
	public class ProfileDataDebugger
	{
		/// <summary>
		/// Zero-based index into _profilePropertyMaps that every getter reads. It starts at 0 and
		/// changes only through the validating ProfileIndex setter.
		/// </summary>
		private int _profileIndex;

		/// <summary>
		/// Builds the profile under test in GetProfile from the values of the current map.
		/// </summary>
		private readonly ProfileDataFactory _profileFactory;

		/// <summary>
		/// One map per file that could be read, in the order the dialog returned the files. Values
		/// are boxed Real3, Real2, double, bool or enum values, keyed by the strings used in
		/// CreatePropertyMapFrom.
		/// </summary>
		private readonly List<Dictionary<string, object>> _profilePropertyMaps;

		/// <summary>
		/// CreatePropertyMapFrom loops over this many indices, but its switch has cases only for 0
		/// through 21. A file therefore needs at least 22 lines, and nothing from the 23rd line on
		/// is read.
		/// </summary>
		private const int PropertiesPerProfile = 23;

		private const string KeyExpectedToPass = "ExpectedToPass";

		private const string KeyHeightAbove = "HeightAbove";

		/// <summary>
		/// Like every getter below, this unboxes the value under its key in the map at
		/// ProfileIndex. The cast must match the type CreatePropertyMapFrom stored. With no maps
		/// loaded, the list lookup throws.
		/// </summary>
		public Real3 Position
		{
			get
			{
				string c = "Position";
				return (Real3)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public Real3 Tangent
		{
			get
			{
				string c = "Tangent";
				return (Real3)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public Real3 Normal
		{
			get
			{
				string c = "Normal";
				return (Real3)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public bool FindNormal
		{
			get
			{
				string c = "FindNormal";
				return (bool)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public ProfileCalculationBasis CalculationBasis
		{
			get
			{
				string c = "CalculationBasis";
				return (ProfileCalculationBasis)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public ProfileShape Shape
		{
			get
			{
				string c = "Shape";
				return (ProfileShape)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		/// <summary>
		/// Reads the value stored under "TotalArea", the seventh line of the file.
		/// </summary>
		public double Area
		{
			get
			{
				string c = "TotalArea";
				return (double)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public double TotalHeight
		{
			get
			{
				string c = "TotalHeight";
				return (double)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public double PartingRatio
		{
			get
			{
				string c = "PartingRatio";
				return (double)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public Real2 DraftAngle
		{
			get
			{
				string c = "DraftAngle";
				return (Real2)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public double Diameter
		{
			get
			{
				string c = "Diameter";
				return (double)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public Real2 FilletRatio
		{
			get
			{
				string c = "FilletRatio";
				return (Real2)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public double FilletIncrement
		{
			get
			{
				string c = "FilletIncrement";
				return (double)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public Real2 FilletRadius
		{
			get
			{
				string c = "FilletRadius";
				return (Real2)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		/// <summary>
		/// Reads the "FilletCenterHeight" entry, the fifteenth line of the file. EqualProperties
		/// compares it against the profile's FilletCenterHeight.
		/// </summary>
		public Real2 FilletDistance
		{
			get
			{
				string c = "FilletCenterHeight";
				return (Real2)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public Real2 Width
		{
			get
			{
				string c = "Width";
				return (Real2)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		/// <summary>
		/// Reads "FilletInnerWidth". The next getter reads "FilletOuterWidth", and both are
		/// compared with the profile properties of those names.
		/// </summary>
		public Real2 WidthAbove
		{
			get
			{
				string c = "FilletInnerWidth";
				return (Real2)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public Real2 WidthBelow
		{
			get
			{
				string c = "FilletOuterWidth";
				return (Real2)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public Real2 Height
		{
			get
			{
				string c = "Height";
				return (Real2)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		/// <summary>
		/// Reads "FilletLowerHeight", the twenty-first line of the file.
		/// </summary>
		public Real2 HeightBelow
		{
			get
			{
				string c = "FilletLowerHeight";
				return (Real2)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		public double Circumference
		{
			get
			{
				string c = "Circumference";
				return (double)this._profilePropertyMaps[this.ProfileIndex][c];
			}
		}

		/// <summary>
		/// Accepts only indices of loaded maps. With three maps, 0 to 2 are stored and 3 or -1
		/// throws ArgumentException.
		/// </summary>
		private int ProfileIndex
		{
			get
			{
				return this._profileIndex;
			}
			set
			{
				if (value >= 0 && value < this._profilePropertyMaps.Count)
				{
					this._profileIndex = value;
					return;
				}
				throw new ArgumentException(string.Format("Invalid profile index '{0}'.", value));
			}
		}

		/// <summary>
		/// Checks every loaded profile in load order and leaves ProfileIndex on the last one. With
		/// no maps the loop body never runs.
		/// </summary>
		public void Run()
		{
			for (int i = 0; i < this._profilePropertyMaps.Count; i++)
			{
				this.ProfileIndex = i;
				this.DebugProfile();
			}
		}

		/// <summary>
		/// Takes a one-based number. With three profiles, Run(1) selects index 0 and Run(3) selects
		/// index 2. Run(0) or Run(4) only logs a warning, so the setter's exception is not reached
		/// from here.
		/// </summary>
		public void Run(int profileId)
		{
			if (profileId <= 0 || profileId > this._profilePropertyMaps.Count)
			{
				Log.Warning(string.Format("Wrong profile number! The debugger includes {0}", this._profilePropertyMaps.Count) + " profiles!\nTry Run giving a number in the range (0, " + string.Format("{0}].", this._profilePropertyMaps.Count));
				return;
			}
			this.ProfileIndex = profileId - 1;
			this.DebugProfile();
		}

		/// <summary>
		/// The file dialog opens during construction. If it returns null, no maps are loaded, so
		/// Run() does nothing and Run(int) always warns.
		/// </summary>
		public ProfileDataDebugger()
		{
			this._profileFactory = new ProfileDataFactory();
			this._profilePropertyMaps = new List<Dictionary<string, object>>();
			string[] array = Application.Instance.UserInterface.OpenAnyFileDialog();
			if (array != null)
			{
				this.LoadProfiles(array);
				return;
			}
			Log.Report("You haven't chosen any data files");
		}

		/// <summary>
		/// Recalculate is called on the freshly built profile before the comparison. The check
		/// therefore covers the state after recalculation, not only what the factory set.
		/// </summary>
		private void DebugProfile()
		{
			IProfileData profile = this.GetProfile();
			profile.Recalculate();
			string failComment = string.Empty;
			if (this.EqualProperties(profile, ref failComment))
			{
				// The number printed is ProfileIndex + 1, the same one-based number Run(int)
				// accepts.
				Log.Report(string.Format("\n<Profile '{0}' SUCCESS>\n(Expected property values ", this.ProfileIndex + 1) + "match the recalculated ones)");
				return;
			}
			Log.Warning(string.Format("\n<Profile '{0}' FAILURE>\n(Expected property values ", this.ProfileIndex + 1) + "don't match the recalculated ones)\n.:Summary:.\n" + failComment);
		}

		private void LoadProfiles(string[] files)
		{
			foreach (string text in files)
			{
				this.LoadProfileFrom(text);
			}
		}

		/// <summary>
		/// A null from ReadLinesOf means the read failed and was already logged. Skipping that file
		/// shifts the numbers of later profiles down by one relative to the file order.
		/// </summary>
		private void LoadProfileFrom(string file)
		{
			string[] array = this.ReadLinesOf(file);
			if (array == null)
			{
				return;
			}
			Dictionary<string, object> item = this.CreatePropertyMapFrom(array);
			this._profilePropertyMaps.Add(item);
		}

		/// <summary>
		/// Maps line i of the file to one property by position; keys are not read from the file.
		/// Each line ends in semicolons, and vector lines separate their parts with ';'. For
		/// example, a first line "1;2;3;" becomes Position (1, 2, 3). Parse errors are not caught
		/// here and propagate out of the constructor.
		/// </summary>
		private Dictionary<string, object> CreatePropertyMapFrom(string[] propertyStrings)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			for (int i = 0; i < PropertiesPerProfile; i++)
			{
				switch (i)
				{
				case 0:
					dictionary["Position"] = ProfileDataDebugger.ReadReal3(propertyStrings[i]);
					break;
				case 1:
					dictionary["Tangent"] = ProfileDataDebugger.ReadReal3(propertyStrings[i]);
					break;
				case 2:
					dictionary["Normal"] = ProfileDataDebugger.ReadReal3(propertyStrings[i]);
					break;
				case 3:
					dictionary["FindNormal"] = ProfileDataDebugger.ReadBool(propertyStrings[i]);
					break;
				case 4:
					dictionary["CalculationBasis"] = ProfileDataDebugger.ReadCalculationBasis(propertyStrings[i]);
					break;
				case 5:
					dictionary["Shape"] = ProfileDataDebugger.ReadShape(propertyStrings[i]);
					break;
				case 6:
					dictionary["TotalArea"] = ProfileDataDebugger.ReadReal(propertyStrings[i]);
					break;
				case 7:
					dictionary["TotalHeight"] = ProfileDataDebugger.ReadReal(propertyStrings[i]);
					break;
				case 8:
					dictionary["PartingRatio"] = ProfileDataDebugger.ReadReal(propertyStrings[i]);
					break;
				case 9:
					dictionary["DraftAngle"] = ProfileDataDebugger.ReadReal2(propertyStrings[i]);
					break;
				case 10:
					dictionary["Diameter"] = ProfileDataDebugger.ReadReal(propertyStrings[i]);
					break;
				case 11:
					dictionary["FilletRatio"] = ProfileDataDebugger.ReadReal2(propertyStrings[i]);
					break;
				case 12:
					dictionary["FilletIncrement"] = ProfileDataDebugger.ReadReal(propertyStrings[i]);
					break;
				case 13:
					dictionary["FilletRadius"] = ProfileDataDebugger.ReadReal2(propertyStrings[i]);
					break;
				case 14:
					dictionary["FilletCenterHeight"] = ProfileDataDebugger.ReadReal2(propertyStrings[i]);
					break;
				case 15:
					dictionary["Width"] = ProfileDataDebugger.ReadReal2(propertyStrings[i]);
					break;
				case 16:
					dictionary["FilletInnerWidth"] = ProfileDataDebugger.ReadReal2(propertyStrings[i]);
					break;
				case 17:
					dictionary["FilletOuterWidth"] = ProfileDataDebugger.ReadReal2(propertyStrings[i]);
					break;
				case 18:
					dictionary["Height"] = ProfileDataDebugger.ReadReal2(propertyStrings[i]);
					break;
				case 19:
					dictionary[KeyHeightAbove] = ProfileDataDebugger.ReadReal2(propertyStrings[i]);
					break;
				case 20:
					dictionary["FilletLowerHeight"] = ProfileDataDebugger.ReadReal2(propertyStrings[i]);
					break;
				case 21:
					dictionary["Circumference"] = ProfileDataDebugger.ReadReal(propertyStrings[i]);
					break;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Catches any exception from File.ReadAllLines, such as a missing or locked file, logs it
		/// and returns null. Parse errors in the lines are not covered by this catch.
		/// </summary>
		private string[] ReadLinesOf(string file)
		{
			string[] result;
			try
			{
				result = File.ReadAllLines(file);
			}
			catch (Exception e)
			{
				Log.Exception(e);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Picks the factory method by Shape. One basis value is passed: TotalArea when the basis
		/// is Area, otherwise TotalHeight. For a Height basis with TotalHeight 4, the factory
		/// stores 4 into TotalHeight. Each shape passes only its own inputs; Circular, for
		/// instance, passes no PartingRatio, DraftAngle, Diameter or FilletRatio. All expected
		/// values are still compared afterwards.
		/// </summary>
		private IProfileData GetProfile()
		{
			if (this.Shape == ProfileShape.Circular)
			{
				return this._profileFactory.CreateCircular(this.Position, this.Tangent, this.Normal, this.FindNormal, this.CalculationBasis, (this.CalculationBasis == ProfileCalculationBasis.Area) ? this.Area : this.TotalHeight, this.FilletIncrement);
			}
			if (this.Shape == ProfileShape.Rectangular)
			{
				return this._profileFactory.CreateRectangle(this.Position, this.Tangent, this.Normal, this.FindNormal, this.CalculationBasis, (this.CalculationBasis == ProfileCalculationBasis.Area) ? this.Area : this.TotalHeight, this.PartingRatio, this.Diameter, this.FilletIncrement);
			}
			if (this.Shape == ProfileShape.Square)
			{
				return this._profileFactory.CreateSquare(this.Position, this.Tangent, this.Normal, this.FindNormal, this.CalculationBasis, (this.CalculationBasis == ProfileCalculationBasis.Area) ? this.Area : this.TotalHeight, this.PartingRatio, this.FilletIncrement);
			}
			if (this.Shape == ProfileShape.Generic)
			{
				return this._profileFactory.CreateGeneric(this.Position, this.Tangent, this.Normal, this.FindNormal, this.CalculationBasis, (this.CalculationBasis == ProfileCalculationBasis.Area) ? this.Area : this.TotalHeight, this.PartingRatio, this.DraftAngle, this.Diameter, this.FilletRatio, this.FilletIncrement);
			}
			if (this.Shape == ProfileShape.Compact)
			{
				return this._profileFactory.CreateCompact(this.Position, this.Tangent, this.Normal, this.FindNormal, this.CalculationBasis, (this.CalculationBasis == ProfileCalculationBasis.Area) ? this.Area : this.TotalHeight, this.PartingRatio, this.DraftAngle, this.FilletRatio, this.FilletIncrement);
			}
			if (this.Shape == ProfileShape.Diamond)
			{
				return this._profileFactory.CreateDiamond(this.Position, this.Tangent, this.Normal, this.FindNormal, this.CalculationBasis, (this.CalculationBasis == ProfileCalculationBasis.Area) ? this.Area : this.TotalHeight, this.PartingRatio, this.DraftAngle, this.FilletRatio, this.FilletIncrement);
			}
			// Reached for any ProfileShape value other than the six handled above.
			throw new InvalidOperationException(string.Format("{0} is not a type of {1}", this.Shape, "ProfileShape"));
		}

		/// <summary>
		/// Returns true only when all 21 checks pass. On failure it writes one summary line per
		/// mismatching property into failComment. On success failComment is left as the caller
		/// passed it.
		/// </summary>
		private bool EqualProperties(IProfileData pd, ref string failComment)
		{
			// Tolerance handed to every Function.IsApproxEqual call below.
			double epsilon = 1E-06;
			bool positionEqual = Function.IsApproxEqual(pd.Position, this.Position, epsilon);
			bool tangentEqual = Function.IsApproxEqual(pd.Tangent, this.Tangent, epsilon);
			bool normalEqual = Function.IsApproxEqual(pd.Normal, this.Normal, epsilon);
			bool findNormalEqual = pd.FindNormal == this.FindNormal;
			bool calculationBasisEqual = pd.CalculationBasis == this.CalculationBasis;
			bool shapeEqual = pd.Shape == this.Shape;
			bool totalAreaEqual = Function.IsApproxEqual(pd.TotalArea, this.Area, epsilon);
			bool totalHeightEqual = Function.IsApproxEqual(pd.TotalHeight, this.TotalHeight, epsilon);
			// PartingRatio, DraftAngle, FilletRatio and FilletIncrement use == with no tolerance,
			// as do the bool and enum checks. For a double, 0.1 against 0.1000001 fails here even
			// though it is inside epsilon.
			bool partingRatioEqual = pd.PartingRatio == this.PartingRatio;
			bool draftAngleEqual = pd.DraftAngle == this.DraftAngle;
			bool diameterEqual = Function.IsApproxEqual(pd.Diameter, this.Diameter, epsilon);
			bool filletRatioEqual = pd.FilletRatio == this.FilletRatio;
			bool filletIncrementEqual = pd.FilletIncrement == this.FilletIncrement;
			bool filletRadiusEqual = Function.IsApproxEqual(pd.FilletRadius, this.FilletRadius, epsilon);
			bool filletCenterHeightEqual = Function.IsApproxEqual(pd.FilletCenterHeight, this.FilletDistance, epsilon);
			bool widthEqual = Function.IsApproxEqual(pd.Width, this.Width, epsilon);
			bool filletInnerWidthEqual = Function.IsApproxEqual(pd.FilletInnerWidth, this.WidthAbove, epsilon);
			bool filletOuterWidthEqual = Function.IsApproxEqual(pd.FilletOuterWidth, this.WidthBelow, epsilon);
			bool heightEqual = Function.IsApproxEqual(pd.Height, this.Height, epsilon);
			bool filletLowerHeightEqual = Function.IsApproxEqual(pd.FilletLowerHeight, this.HeightBelow, epsilon);
			bool circumferenceEqual = Function.IsApproxEqual(pd.Circumference, this.Circumference, epsilon);
			// Entries are appended in the fixed order of the checks, so the summary always lists
			// properties in file order.
			StringBuilder stringBuilder = new StringBuilder();
			if (!positionEqual)
			{
				stringBuilder.Append(this.CommentEntry("Position", this.Position, pd.Position));
			}
			if (!tangentEqual)
			{
				stringBuilder.Append(this.CommentEntry("Tangent", this.Tangent, pd.Tangent));
			}
			if (!normalEqual)
			{
				stringBuilder.Append(this.CommentEntry("Normal", this.Normal, pd.Normal));
			}
			if (!findNormalEqual)
			{
				stringBuilder.Append(this.CommentEntry("FindNormal", this.FindNormal, pd.FindNormal));
			}
			if (!calculationBasisEqual)
			{
				stringBuilder.Append(this.CommentEntry("CalculationBasis", this.CalculationBasis, pd.CalculationBasis));
			}
			if (!shapeEqual)
			{
				stringBuilder.Append(this.CommentEntry("Shape", this.Shape, pd.Shape));
			}
			if (!totalAreaEqual)
			{
				stringBuilder.Append(this.CommentEntry("TotalArea", this.Area, pd.TotalArea));
			}
			if (!totalHeightEqual)
			{
				stringBuilder.Append(this.CommentEntry("TotalHeight", this.TotalHeight, pd.TotalHeight));
			}
			if (!partingRatioEqual)
			{
				stringBuilder.Append(this.CommentEntry("PartingRatio", this.PartingRatio, pd.PartingRatio));
			}
			if (!draftAngleEqual)
			{
				stringBuilder.Append(this.CommentEntry("DraftAngle", this.DraftAngle, pd.DraftAngle));
			}
			if (!diameterEqual)
			{
				stringBuilder.Append(this.CommentEntry("Diameter", this.Diameter, pd.Diameter));
			}
			if (!filletRatioEqual)
			{
				stringBuilder.Append(this.CommentEntry("FilletRatio", this.FilletRatio, pd.FilletRatio));
			}
			if (!filletIncrementEqual)
			{
				stringBuilder.Append(this.CommentEntry("FilletIncrement", this.FilletIncrement, pd.FilletIncrement));
			}
			if (!filletRadiusEqual)
			{
				stringBuilder.Append(this.CommentEntry("FilletRadius", this.FilletRadius, pd.FilletRadius));
			}
			if (!filletCenterHeightEqual)
			{
				stringBuilder.Append(this.CommentEntry("FilletCenterHeight", this.FilletDistance, pd.FilletCenterHeight));
			}
			if (!widthEqual)
			{
				stringBuilder.Append(this.CommentEntry("Width", this.Width, pd.Width));
			}
			if (!filletInnerWidthEqual)
			{
				stringBuilder.Append(this.CommentEntry("FilletInnerWidth", this.WidthAbove, pd.FilletInnerWidth));
			}
			if (!filletOuterWidthEqual)
			{
				stringBuilder.Append(this.CommentEntry("FilletOuterWidth", this.WidthBelow, pd.FilletOuterWidth));
			}
			if (!heightEqual)
			{
				stringBuilder.Append(this.CommentEntry("Height", this.Height, pd.Height));
			}
			if (!filletLowerHeightEqual)
			{
				stringBuilder.Append(this.CommentEntry("FilletLowerHeight", this.HeightBelow, pd.FilletLowerHeight));
			}
			if (!circumferenceEqual)
			{
				stringBuilder.Append(this.CommentEntry("Circumference", this.Circumference, pd.Circumference));
			}
			if (positionEqual && tangentEqual && normalEqual && findNormalEqual && calculationBasisEqual && shapeEqual && totalAreaEqual && totalHeightEqual && partingRatioEqual && draftAngleEqual && diameterEqual && filletRatioEqual && filletIncrementEqual && filletRadiusEqual && filletCenterHeightEqual && widthEqual && filletInnerWidthEqual && filletOuterWidthEqual && heightEqual && filletLowerHeightEqual && circumferenceEqual)
			{
				return true;
			}
			failComment = stringBuilder.ToString();
			return false;
		}

		/// <summary>
		/// Formats one mismatch line. Real3 and Real2 values are written component by component.
		/// For example, expected Real2(1, 2) and got Real2(1.1, 2) for Width give "* Width:
		/// expected '(1 | 2)', got '(1.1 | 2)'" plus a newline. Other types use ToString.
		/// </summary>
		private string CommentEntry(string propertyName, object expected, object real)
		{
			string text = expected.ToString();
			string text2 = real.ToString();
			if (expected.GetType() == typeof(Real3))
			{
				Real3 real2 = (Real3)expected;
				text = string.Format("({0} | {1} | {2})", real2.X1, real2.X2, real2.X3);
			}
			else if (expected.GetType() == typeof(Real2))
			{
				Real2 real3 = (Real2)expected;
				text = string.Format("({0} | {1})", real3.X1, real3.X2);
			}
			if (real.GetType() == typeof(Real3))
			{
				Real3 real4 = (Real3)real;
				text2 = string.Format("({0} | {1} | {2})", real4.X1, real4.X2, real4.X3);
			}
			else if (real.GetType() == typeof(Real2))
			{
				Real2 real5 = (Real2)real;
				text2 = string.Format("({0} | {1})", real5.X1, real5.X2);
			}
			return "* " + propertyName + ": expected '" + text + "', got '" + text2 + "'\n";
		}

		/// <summary>
		/// Splits on ';' and parses the first three parts. "1.5;-2;0;" gives (1.5, -2, 0), and any
		/// further parts are ignored. Fewer than three parts throws IndexOutOfRangeException.
		/// double.Parse uses the current culture, so the file's decimal separator must match it.
		/// </summary>
		private static Real3 ReadReal3(string dataEntry)
		{
			string[] array = dataEntry.Split(new char[]
			{
				';'
			});
			double a = double.Parse(array[0]);
			double a2 = double.Parse(array[1]);
			double a3 = double.Parse(array[2]);
			return new Real3(a, a2, a3);
		}

		/// <summary>
		/// Parses the first two ';'-separated parts. "30;45;;" gives (30, 45). Fewer than two parts
		/// throws IndexOutOfRangeException.
		/// </summary>
		private static Real2 ReadReal2(string dataEntry)
		{
			string[] array = dataEntry.Split(new char[]
			{
				';'
			});
			double a = double.Parse(array[0]);
			double a2 = double.Parse(array[1].TrimEnd(new char[]
			{
				';'
			}));
			return new Real2(a, a2);
		}

		/// <summary>
		/// Strips leading and trailing ';' before parsing. "12.5;;" is parsed as 12.5, again with
		/// the current culture's number format.
		/// </summary>
		private static double ReadReal(string dataEntry)
		{
			return double.Parse(dataEntry.Trim(new char[]
			{
				';'
			}).Trim(new char[]
			{
				';'
			}));
		}

		/// <summary>
		/// Requires an exact, case-sensitive match including the trailing ";;". "Square;;" is
		/// accepted, while "Square;" or "square;;" throws ArgumentException.
		/// </summary>
		private static ProfileShape ReadShape(string dataEntry)
		{
			if (dataEntry == "Generic;;")
			{
				return ProfileShape.Generic;
			}
			if (dataEntry == "Rectangular;;")
			{
				return ProfileShape.Rectangular;
			}
			if (dataEntry == "Compact;;")
			{
				return ProfileShape.Compact;
			}
			if (dataEntry == "Circular;;")
			{
				return ProfileShape.Circular;
			}
			if (dataEntry == "Square;;")
			{
				return ProfileShape.Square;
			}
			if (!(dataEntry == "Diamond;;"))
			{
				throw new ArgumentException("Shape '" + dataEntry + "' not exist.");
			}
			return ProfileShape.Diamond;
		}

		/// <summary>
		/// Accepts only "Height;;" or "Area;;" exactly. Anything else throws ArgumentException.
		/// </summary>
		private static ProfileCalculationBasis ReadCalculationBasis(string dataEntry)
		{
			if (dataEntry == "Height;;")
			{
				return ProfileCalculationBasis.Height;
			}
			if (dataEntry == "Area;;")
			{
				return ProfileCalculationBasis.Area;
			}
			throw new ArgumentException("CalculationBasis '" + dataEntry + "' not exist.");
		}

		/// <summary>
		/// Accepts only the two exact tokens below, each with its trailing ";;". Any other text
		/// throws ArgumentException, which propagates out of the constructor.
		/// </summary>
		private static bool ReadBool(string dataEntry)
		{
			if (dataEntry == "WAHR;;")
			{
				return true;
			}
			if (dataEntry == "FALSCH;;")
			{
				return false;
			}
			throw new ArgumentException("Unknown '" + dataEntry + "' in dataset.");
		}
	}
}
