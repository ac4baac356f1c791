namespace Ixbera.Main.Data
{
	#region enumerations

	/// <summary>
	/// Denotes a model file format.
	/// </summary>
	public enum ModelFileFormat : int
	{
		/// <summary>
		/// Each member has an explicit value so that stored or exchanged numbers keep their meaning
		/// if members are reordered or new ones are added. IGES is 0, which is also the default of
		/// an uninitialized field of this type.
		/// </summary>
		IGES = 0,
		/// <summary>
		/// Value 1. New formats must take a value that is not yet used rather than renumbering this
		/// one.
		/// </summary>
		STEP = 1,
		/// <summary>
		/// Value 2. STL carries only triangles, so it has no exact curved geometry, unlike IGES and
		/// STEP.
		/// </summary>
		STL = 2
	}

	/// <summary>
	/// Defines different computation modes supported by PCA class.
	/// </summary>
	public enum PCAComputationMode : ulong
	{
		/// <summary>
		/// Computes PCA using surface points only.
		/// </summary>
		Points = 0,
		/// <summary>
		/// Computes PCA using surface triangles. Requires triangles normals.
		/// </summary>
		Triangles = 1
	}

	/// <summary>
	/// Defines the pixel formats, which can be used by implementations of Texture2d interface.
	/// </summary>
	public enum PixelFormat : ulong
	{
		/// <summary>
		/// Used by the IntPtr overloads of ITexture2d.CopyTo and CopyFrom to state the byte order
		/// of the raw memory. RGBA32 is 0, so an unset format means red first.
		/// </summary>
		RGBA32 = 0,
		/// <summary>
		/// Same four 8-bit channels as RGBA32 with red and blue swapped. If the wrong format is
		/// passed for a buffer, red and blue trade places but no error is raised.
		/// </summary>
		BGRA32 = 1
	}

	/// <summary>
	/// Defines interpolation methods, which are used to compute extrapolated values.
	/// </summary>
	/// <remarks>
	/// When changing an extrapolation method all derived values should be recomputed,
	/// if they are valid, otherwise their computation should be marked as necessary.
	/// </remarks>
	public enum SplineExtrapolation : ulong
	{
		/// <summary>
		/// Decides the value for parameters outside the first and last knot, so a change here
		/// affects only those parameters. Constant is 0 and is the default of the type.
		/// </summary>
		Constant = 0,
		/// <summary>
		/// Value 1. Changing ISpline.Extrapolation invalidates all derived values, as the remarks
		/// on this enum require.
		/// </summary>
		Linear = 1,
		/// <summary>
		/// Value 2. The numbers are fixed explicitly so bound enumeration properties and stored
		/// settings keep their meaning.
		/// </summary>
		Quadratic = 2
	}

	/// <summary>
	/// Defines interpolation methods, which are used to compute intermediate values.
	/// </summary>
	/// <remarks>
	/// When changing an interpolation method all derived values should be recomputed,
	/// if they are valid, otherwise their computation should be marked as necessary.
	/// </remarks>
	public enum SplineInterpolation : ulong
	{
		/// <summary>
		/// Decides the value between knots. Linear is 0 and is the default of the type. Any change
		/// invalidates derived values such as integrals and derivatives.
		/// </summary>
		Linear = 0,
		/// <summary>
		/// Value 1. Keep the explicit numbers stable, because ISpline.InterpolationProperty exposes
		/// this enumeration to bindings.
		/// </summary>
		Hermite = 1,
		/// <summary>
		/// Value 2. Adding a method needs a new value, not a reuse of an existing one.
		/// </summary>
		Cubic = 2
	}

	#endregion enumerations

	#region delegates

	/// <summary>
	/// Defines methods which can be attached to RegularField events.
	/// </summary>
	public delegate void RegularFieldUpdateHandler(object sender, RegularFieldUpdateArgs e);

	/// <summary>
	/// Defines methods which can be attached to the Modified event of ISpline.
	/// </summary>
	public delegate void SplineModifiedHandler(object sender, SplineModifiedArgs e);

	/// <summary>
	/// Defines methods which can be attached to the Modified event of ISplineKnot.
	/// </summary>
	public delegate void SplineKnotModifiedHandler(object sender, SplineKnotModifiedArgs e);

	#endregion delegates

	#region curve interfaces

	/// <summary>
	/// Interface for mapping R1 -> R1 functions.
	/// </summary>
	/// <since>
	/// 0.2
	/// </since>
	public interface ICurveReal : Ixbera.Main.Data.ICurve
	{
		#region properties

		/// <summary>
		/// Gets the minimum valid value. Values below the minimum value are clamped.
		/// </summary>
		double ValueMin { get; }

		/// <summary>
		/// Gets a <see cref="Ixbera.Base.Binding.IPropertyReal"/> representing the minimum valid value.
		/// </summary>
		/// <remarks>
		/// Classes, which implement this interface should return here <b>Undefined</b> instead of
		/// an invalid property.
		/// </remarks>
		Ixbera.Base.Binding.IPropertyReal ValueMinProperty { get; }

		/// <summary>
		/// Gets the maximum valid value. Values above the maximum value are clamped.
		/// </summary>
		double ValueMax { get; }

		/// <summary>
		/// Gets a <see cref="Ixbera.Base.Binding.IPropertyReal"/> representing the maximum valid value.
		/// </summary>
		/// <remarks>
		/// Classes, which implement this interface should return here <b>Undefined</b> instead of
		/// an invalid property.
		/// </remarks>
		Ixbera.Base.Binding.IPropertyReal ValueMaxProperty { get; }

		#endregion properties

		#region methods

		/// <summary>
		/// Evaluates the function at parameter t.
		/// </summary>
		/// <param name="t">Parameter, e.g. time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		double Evaluate(double t);

		/// <summary>
		/// Evaluates the derivative of the function at parameter t.
		/// </summary>
		/// <param name="t">Parameter, e.g. time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		double Derive(double t);

		/// <summary>
		/// Evaluates the integral of the function between parameter t0 and t1.
		/// </summary>
		/// <param name="t0">Parameter, e.g. start time or length of the parametrig curve.</param>
		/// <param name="t1">Parameter, e.g. end time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		double Integrate(double t0, double t1);

		#endregion methods
	}

	/// <summary>
	/// Interface for mapping R1 -> R2 functions.
	/// </summary>
	/// <since>
	/// 0.2
	/// </since>
	public interface ICurveReal2 : Ixbera.Main.Data.ICurve
	{
		#region properties

		/// <summary>
		/// Gets the minimum valid value. Values below the minimum value are clamped.
		/// </summary>
		Ixbera.Base.Math.Real2 ValueMin { get; }

		/// <summary>
		/// Gets a <see cref="Ixbera.Base.Binding.IPropertyReal2"/> representing the minimum valid value.
		/// </summary>
		/// <remarks>
		/// Classes, which implement this interface should return here <b>Undefined</b> instead of
		/// an invalid property.
		/// </remarks>
		Ixbera.Base.Binding.IPropertyReal2 ValueMinProperty { get; }

		/// <summary>
		/// Gets the maximum valid value. Values above the maximum value are clamped.
		/// </summary>
		Ixbera.Base.Math.Real2 ValueMax { get; }

		/// <summary>
		/// Gets a <see cref="Ixbera.Base.Binding.IPropertyReal2"/> representing the maximum valid value.
		/// </summary>
		/// <remarks>
		/// Classes, which implement this interface should return here <b>Undefined</b> instead of
		/// an invalid property.
		/// </remarks>
		Ixbera.Base.Binding.IPropertyReal2 ValueMaxProperty { get; }

		#endregion properties

		#region methods

		/// <summary>
		/// Evaluates the function at parameter t.
		/// </summary>
		/// <param name="t">Parameter, e.g. time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		Ixbera.Base.Math.Real2 Evaluate(double t);

		/// <summary>
		/// Evaluates the derivative of the function at parameter t.
		/// </summary>
		/// <param name="t">Parameter, e.g. time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		Ixbera.Base.Math.Real2 Derive(double t);

		/// <summary>
		/// Evaluates the integral of the function between parameter t0 and t1.
		/// </summary>
		/// <param name="t0">Parameter, e.g. start time or length of the parametrig curve.</param>
		/// <param name="t1">Parameter, e.g. end time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		Ixbera.Base.Math.Real2 Integrate(double t0, double t1);

		#endregion methods
	}

	/// <summary>
	/// Interface for mapping R1 -> R3 functions.
	/// </summary>
	/// <since>
	/// 0.2
	/// </since>
	public interface ICurveReal3 : Ixbera.Main.Data.ICurve
	{
		#region properties

		/// <summary>
		/// Gets the minimum valid value. Values below the minimum value are clamped.
		/// </summary>
		Ixbera.Base.Math.Real3 ValueMin { get; }

		/// <summary>
		/// Gets a <see cref="Ixbera.Base.Binding.IPropertyReal3"/> representing the minimum valid value.
		/// </summary>
		/// <remarks>
		/// Classes, which implement this interface should return here <b>Undefined</b> instead of
		/// an invalid property.
		/// </remarks>
		Ixbera.Base.Binding.IPropertyReal3 ValueMinProperty { get; }

		/// <summary>
		/// Gets the maximum valid value. Values above the maximum value are clamped.
		/// </summary>
		Ixbera.Base.Math.Real3 ValueMax { get; }

		/// <summary>
		/// Gets a <see cref="Ixbera.Base.Binding.IPropertyReal3"/> representing the maximum valid value.
		/// </summary>
		/// <remarks>
		/// Classes, which implement this interface should return here <b>Undefined</b> instead of
		/// an invalid property.
		/// </remarks>
		Ixbera.Base.Binding.IPropertyReal3 ValueMaxProperty { get; }

		#endregion properties

		#region methods

		/// <summary>
		/// Evaluates the function at parameter t.
		/// </summary>
		/// <param name="t">Parameter, e.g. time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		Ixbera.Base.Math.Real3 Evaluate(double t);

		/// <summary>
		/// Evaluates the derivative of the function at parameter t.
		/// </summary>
		/// <param name="t">Parameter, e.g. time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		Ixbera.Base.Math.Real3 Derive(double t);

		/// <summary>
		/// Evaluates the integral of the function between parameter t0 and t1.
		/// </summary>
		/// <param name="t0">Parameter, e.g. start time or length of the parametrig curve.</param>
		/// <param name="t1">Parameter, e.g. end time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		Ixbera.Base.Math.Real3 Integrate(double t0, double t1);

		#endregion methods
	}

	/// <summary>
	/// Interface for mapping R1 -> R4 functions.
	/// </summary>
	/// <since>
	/// 0.2
	/// </since>
	public interface ICurveReal4 : Ixbera.Main.Data.ICurve
	{
		#region properties

		/// <summary>
		/// Gets the minimum valid value. Values below the minimum value are clamped.
		/// </summary>
		Ixbera.Base.Math.Real4 ValueMin { get; }

		/// <summary>
		/// Gets a <see cref="Ixbera.Base.Binding.IPropertyReal4"/> representing the minimum valid value.
		/// </summary>
		/// <remarks>
		/// Classes, which implement this interface should return here <b>Undefined</b> instead of
		/// an invalid property.
		/// </remarks>
		Ixbera.Base.Binding.IPropertyReal4 ValueMinProperty { get; }

		/// <summary>
		/// Gets the maximum valid value. Values above the maximum value are clamped.
		/// </summary>
		Ixbera.Base.Math.Real4 ValueMax { get; }

		/// <summary>
		/// Gets a <see cref="Ixbera.Base.Binding.IPropertyReal4"/> representing the maximum valid value.
		/// </summary>
		/// <remarks>
		/// Classes, which implement this interface should return here <b>Undefined</b> instead of
		/// an invalid property.
		/// </remarks>
		Ixbera.Base.Binding.IPropertyReal4 ValueMaxProperty { get; }

		#endregion properties

		#region methods

		/// <summary>
		/// Evaluates the function at parameter t.
		/// </summary>
		/// <param name="t">Parameter, e.g. time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		Ixbera.Base.Math.Real4 Evaluate(double t);

		/// <summary>
		/// Evaluates the derivative of the function at parameter t.
		/// </summary>
		/// <param name="t">Parameter, e.g. time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		Ixbera.Base.Math.Real4 Derive(double t);

		/// <summary>
		/// Evaluates the integral of the function between parameter t0 and t1.
		/// </summary>
		/// <param name="t0">Parameter, e.g. start time or length of the parametrig curve.</param>
		/// <param name="t1">Parameter, e.g. end time or length of the parametrig curve.</param>
		/// <returns>The result of the evaluation.</returns>
		Ixbera.Base.Math.Real4 Integrate(double t0, double t1);

		#endregion methods
	}

	#endregion curve interfaces

	#region field interfaces

	/// <summary>
	/// Interface for fields defined on a regular (equidistant) grid.
	/// </summary>
	public interface IRegularField : Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		#region events

		/// <summary>
		/// An event indicating that the field data has changed.
		/// </summary>
		event RegularFieldUpdateHandler DataChanged;

		#endregion events

		#region properties

		/// <summary>
		/// Gets the size of the field data.
		/// </summary>
		ulong DataSize { get; }

		/// <summary>
		/// Gets the bounds of the field in world coordinates.
		/// </summary>
		Ixbera.Base.Math.AlignedBox WorldBounds { get; }

		/// <summary>
		/// Gets the number of grid points in each coordinate direction.
		/// </summary>
		Ixbera.Base.Math.Natural3 GridResolution { get; }

		/// <summary>
		/// Gets the range of the grid.
		/// </summary>
		RegularRange GridRange { get; }

		/// <summary>
		/// Gets the number of cells.
		/// </summary>
		ulong CellCount { get; }

		/// <summary>
		/// Gets the size of a grid cell.
		/// </summary>
		Ixbera.Base.Math.Real3 CellSize { get; }

		/// <summary>
		/// Gets or sets the serial number.
		/// </summary>
		ulong SerialNumber { get; set; }

		/// <summary>
		/// Gets or sets the key parameter.
		/// </summary>
		double KeyParameter { get; set; }

		#endregion properties

		#region methods

		/// <summary>
		/// Writes the field data into the specified array.
		/// </summary>
		/// <param name="data">Target array.</param>
		void Serialize(byte[] data);

		/// <summary>
		/// Reads the field data from the specified array.
		/// </summary>
		/// <param name="data">Source array.</param>
		void Deserialize(byte[] data);

		/// <summary>
		/// Converts a cell index into a grid position.
		/// </summary>
		Ixbera.Base.Math.Natural3 CellToGrid(ulong cellIndex);

		/// <summary>
		/// Converts a cell index into a world position.
		/// </summary>
		Ixbera.Base.Math.Real3 CellToWorld(ulong cellIndex);

		/// <summary>
		/// Converts a grid position into a cell index.
		/// </summary>
		ulong GridToCell(Ixbera.Base.Math.Natural3 gridPosition);

		/// <summary>
		/// Converts a grid position into a world position.
		/// </summary>
		Ixbera.Base.Math.Real3 GridToWorld(Ixbera.Base.Math.Natural3 gridPosition);

		/// <summary>
		/// Converts a world position into a cell index.
		/// </summary>
		ulong WorldToCell(Ixbera.Base.Math.Real3 worldPosition);

		/// <summary>
		/// Converts a world position into a grid position.
		/// </summary>
		Ixbera.Base.Math.Natural3 WorldToGrid(Ixbera.Base.Math.Real3 worldPosition);

		/// <summary>
		/// Converts a grid range into world bounds.
		/// </summary>
		Ixbera.Base.Math.AlignedBox RangeToBounds(RegularRange range);

		/// <summary>
		/// Updates the specified range of the field.
		/// </summary>
		void Update(RegularRange range);

		#endregion methods
	}

	/// <summary>
	/// Interface for dense fields holding arbitrary data.
	/// </summary>
	public interface IDenseDataField<DataType> : IRegularField, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		#region properties

		/// <summary>
		/// Gets the default value.
		/// </summary>
		DataType DefaultValue { get; }

		/// <summary>
		/// Gets or sets the value at the specified cell index.
		/// </summary>
		DataType this[ulong cellIndex] { get; set; }

		/// <summary>
		/// Gets or sets the value at the specified grid position.
		/// </summary>
		DataType this[Ixbera.Base.Math.Natural3 gridPosition] { get; set; }

		/// <summary>
		/// Gets or sets the value at the specified world position.
		/// </summary>
		DataType this[Ixbera.Base.Math.Real3 worldPosition] { get; set; }

		#endregion properties

		#region methods

		/// <summary>
		/// Fills all cells with the specified value.
		/// </summary>
		void Fill(DataType value);

		/// <summary>
		/// Fills the cells in the specified range with the specified value.
		/// </summary>
		void FillRange(RegularRange range, DataType value);

		/// <summary>
		/// Clears the content.
		/// </summary>
		void Clear();

		/// <summary>
		/// Applies the values of a sparse field to this instance.
		/// </summary>
		void ApplyDelta(ISparseDataField<DataType> source);

		#endregion methods
	}

	/// <summary>
	/// Interface for dense fields holding scalar values.
	/// </summary>
	public interface IDenseScalarField<ScalarType> : IRegularField, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		#region properties

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		ScalarType MinValue { get; }

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		ScalarType MaxValue { get; }

		/// <summary>
		/// Gets the default value.
		/// </summary>
		ScalarType DefaultValue { get; }

		/// <summary>
		/// Gets the average value.
		/// </summary>
		ScalarType AverageValue { get; }

		/// <summary>
		/// Gets or sets the value at the specified cell index.
		/// </summary>
		ScalarType this[ulong cellIndex] { get; set; }

		/// <summary>
		/// Gets or sets the value at the specified grid position.
		/// </summary>
		ScalarType this[Ixbera.Base.Math.Natural3 gridPosition] { get; set; }

		/// <summary>
		/// Gets or sets the value at the specified world position.
		/// </summary>
		ScalarType this[Ixbera.Base.Math.Real3 worldPosition] { get; set; }

		#endregion properties

		#region methods

		/// <summary>
		/// Fills all cells with the specified value.
		/// </summary>
		void Fill(ScalarType value);

		/// <summary>
		/// Fills the cells in the specified range with the specified value.
		/// </summary>
		void FillRange(RegularRange range, ScalarType value);

		/// <summary>
		/// Clears the content.
		/// </summary>
		void Clear();

		/// <summary>
		/// Applies the values of a sparse field to this instance.
		/// </summary>
		void ApplyDelta(ISparseScalarField<ScalarType> source);

		#endregion methods
	}

	/// <summary>
	/// Interface for dense fields holding vector values.
	/// </summary>
	public interface IDenseVectorField<VectorType> : IRegularField, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		#region properties

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		VectorType MinValue { get; }

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		VectorType MaxValue { get; }

		/// <summary>
		/// Gets the default value.
		/// </summary>
		VectorType DefaultValue { get; }

		/// <summary>
		/// Gets the average value.
		/// </summary>
		VectorType AverageValue { get; }

		/// <summary>
		/// Gets or sets the value at the specified cell index.
		/// </summary>
		VectorType this[ulong cellIndex] { get; set; }

		/// <summary>
		/// Gets or sets the value at the specified grid position.
		/// </summary>
		VectorType this[Ixbera.Base.Math.Natural3 gridPosition] { get; set; }

		/// <summary>
		/// Gets or sets the value at the specified world position.
		/// </summary>
		VectorType this[Ixbera.Base.Math.Real3 worldPosition] { get; set; }

		#endregion properties

		#region methods

		/// <summary>
		/// Fills all cells with the specified value.
		/// </summary>
		void Fill(VectorType value);

		/// <summary>
		/// Fills the cells in the specified range with the specified value.
		/// </summary>
		void FillRange(RegularRange range, VectorType value);

		/// <summary>
		/// Clears the content.
		/// </summary>
		void Clear();

		/// <summary>
		/// Applies the values of a sparse field to this instance.
		/// </summary>
		void ApplyDelta(ISparseVectorField<VectorType> source);

		#endregion methods
	}

	/// <summary>
	/// Interface for sparse fields holding arbitrary data.
	/// </summary>
	public interface ISparseDataField<DataType> : IRegularField, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		#region properties

		/// <summary>
		/// Gets the range holding content.
		/// </summary>
		RegularRange ContentRange { get; }

		/// <summary>
		/// Gets the default value.
		/// </summary>
		DataType DefaultValue { get; }

		/// <summary>
		/// Sets the value at the specified cell index.
		/// </summary>
		DataType this[ulong cellIndex] { set; }

		/// <summary>
		/// Sets the value at the specified grid position.
		/// </summary>
		DataType this[Ixbera.Base.Math.Natural3 gridPosition] { set; }

		/// <summary>
		/// Sets the value at the specified world position.
		/// </summary>
		DataType this[Ixbera.Base.Math.Real3 worldPosition] { set; }

		#endregion properties

		#region methods

		/// <summary>
		/// Clears the content.
		/// </summary>
		void Clear();

		/// <summary>
		/// Applies the values of this instance to a dense field.
		/// </summary>
		void ApplyTo(IDenseDataField<DataType> targetField);

		#endregion methods
	}

	/// <summary>
	/// Interface for sparse fields holding scalar values.
	/// </summary>
	public interface ISparseScalarField<ScalarType> : IRegularField, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		#region properties

		/// <summary>
		/// Gets the range holding content.
		/// </summary>
		RegularRange ContentRange { get; }

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		ScalarType MinValue { get; }

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		ScalarType MaxValue { get; }

		/// <summary>
		/// Gets the default value.
		/// </summary>
		ScalarType DefaultValue { get; }

		/// <summary>
		/// Sets the value at the specified cell index.
		/// </summary>
		ScalarType this[ulong cellIndex] { set; }

		/// <summary>
		/// Sets the value at the specified grid position.
		/// </summary>
		ScalarType this[Ixbera.Base.Math.Natural3 gridPosition] { set; }

		/// <summary>
		/// Sets the value at the specified world position.
		/// </summary>
		ScalarType this[Ixbera.Base.Math.Real3 worldPosition] { set; }

		#endregion properties

		#region methods

		/// <summary>
		/// Clears the content.
		/// </summary>
		void Clear();

		/// <summary>
		/// Applies the values of this instance to a dense field.
		/// </summary>
		void ApplyTo(IDenseScalarField<ScalarType> targetField);

		#endregion methods
	}

	/// <summary>
	/// Interface for sparse fields holding vector values.
	/// </summary>
	public interface ISparseVectorField<VectorType> : IRegularField, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		#region properties

		/// <summary>
		/// Gets the range holding content.
		/// </summary>
		RegularRange ContentRange { get; }

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		VectorType MinValue { get; }

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		VectorType MaxValue { get; }

		/// <summary>
		/// Gets the default value.
		/// </summary>
		VectorType DefaultValue { get; }

		/// <summary>
		/// Sets the value at the specified cell index.
		/// </summary>
		VectorType this[ulong cellIndex] { set; }

		/// <summary>
		/// Sets the value at the specified grid position.
		/// </summary>
		VectorType this[Ixbera.Base.Math.Natural3 gridPosition] { set; }

		/// <summary>
		/// Sets the value at the specified world position.
		/// </summary>
		VectorType this[Ixbera.Base.Math.Real3 worldPosition] { set; }

		#endregion properties

		#region methods

		/// <summary>
		/// Clears the content.
		/// </summary>
		void Clear();

		/// <summary>
		/// Applies the values of this instance to a dense field.
		/// </summary>
		void ApplyTo(IDenseVectorField<VectorType> targetField);

		#endregion methods
	}

	/// <summary>
	/// Provides helper operations on regular fields.
	/// </summary>
	public interface IRegularFieldHelper : ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Interpolates linearly between f1 and f2 at parameter t and stores the result in f.
		/// </summary>
		/// <param name="f">Target field.</param>
		/// <param name="f1">First source field.</param>
		/// <param name="f2">Second source field.</param>
		/// <param name="t">Interpolation parameter.</param>
		/// <param name="clamp">Whether the parameter is clamped.</param>
		void Lerp(IDenseScalarField<double> f, IDenseScalarField<double> f1, IDenseScalarField<double> f2, double t, bool clamp);
	}

	#endregion field interfaces

	#region spline interfaces

	/// <summary>
	/// Models a curve defined by ordered knots.
	/// </summary>
	public interface ISpline : Ixbera.Main.Data.ICurve, ISharedObject, System.IDisposable, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject
	{
		#region events

		/// <summary>
		/// An event indicating that the spline has been modified.
		/// </summary>
		event SplineModifiedHandler Modified;

		#endregion events

		#region properties

		/// <summary>
		/// Gets or sets the interpolation method.
		/// </summary>
		SplineInterpolation Interpolation { get; set; }

		/// <summary>
		/// Gets a property corresponding to Interpolation.
		/// </summary>
		Ixbera.Base.Binding.IPropertyEnumeration InterpolationProperty { get; }

		/// <summary>
		/// Gets or sets the extrapolation method.
		/// </summary>
		SplineExtrapolation Extrapolation { get; set; }

		/// <summary>
		/// Gets a property corresponding to Extrapolation.
		/// </summary>
		Ixbera.Base.Binding.IPropertyEnumeration ExtrapolationProperty { get; }

		/// <summary>
		/// Gets an IEnumerable for enumerating ordered knots.
		/// </summary>
		System.Collections.Generic.IEnumerable<ISplineKnot> Knots { get; }

		/// <summary>
		/// Gets the knots as entity list.
		/// </summary>
		Ixbera.Base.Binding.IEntityList KnotList { get; }

		#endregion properties
	}

	/// <summary>
	/// Models a knot of a spline.
	/// </summary>
	public interface ISplineKnot : ISharedObject, System.IDisposable, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject
	{
		/// <summary>
		/// An event indicating that the knot has been modified.
		/// </summary>
		event SplineKnotModifiedHandler Modified;

		/// <summary>
		/// Gets or sets the parameter of the knot.
		/// </summary>
		double Parameter { get; set; }

		/// <summary>
		/// Gets a property corresponding to Parameter.
		/// </summary>
		Ixbera.Base.Binding.IPropertyReal ParameterProperty { get; }

		/// <summary>
		/// Creates a copy of this knot.
		/// </summary>
		/// <returns>The copy.</returns>
		ISplineKnot Clone();
	}

	/// <summary>
	/// Models a spline knot with a value in R1.
	/// </summary>
	public interface ISplineKnotReal : ISplineKnot, ISharedObject, System.IDisposable, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject
	{
		/// <summary>
		/// Gets or sets the value of the knot.
		/// </summary>
		double Value { get; set; }

		/// <summary>
		/// Gets a property corresponding to Value.
		/// </summary>
		Ixbera.Base.Binding.IPropertyReal ValueProperty { get; }

		/// <summary>
		/// Copies the data of source into this knot.
		/// </summary>
		void CopyFrom(ISplineKnotReal source);

		/// <summary>
		/// Copies the data of this knot into target.
		/// </summary>
		void CopyTo(ISplineKnotReal target);
	}

	/// <summary>
	/// Models a spline knot with a value in R2.
	/// </summary>
	public interface ISplineKnotReal2 : ISplineKnot, ISharedObject, System.IDisposable, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject
	{
		/// <summary>
		/// Gets or sets the value of the knot.
		/// </summary>
		Ixbera.Base.Math.Real2 Value { get; set; }

		/// <summary>
		/// Gets a property corresponding to Value.
		/// </summary>
		Ixbera.Base.Binding.IPropertyReal2 ValueProperty { get; }

		/// <summary>
		/// Copies the data of source into this knot.
		/// </summary>
		void CopyFrom(ISplineKnotReal2 source);

		/// <summary>
		/// Copies the data of this knot into target.
		/// </summary>
		void CopyTo(ISplineKnotReal2 target);
	}

	/// <summary>
	/// Models a spline knot with a value in R3.
	/// </summary>
	public interface ISplineKnotReal3 : ISplineKnot, ISharedObject, System.IDisposable, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject
	{
		/// <summary>
		/// Gets or sets the value of the knot.
		/// </summary>
		Ixbera.Base.Math.Real3 Value { get; set; }

		/// <summary>
		/// Gets a property corresponding to Value.
		/// </summary>
		Ixbera.Base.Binding.IPropertyReal3 ValueProperty { get; }

		/// <summary>
		/// Copies the data of source into this knot.
		/// </summary>
		void CopyFrom(ISplineKnotReal3 source);

		/// <summary>
		/// Copies the data of this knot into target.
		/// </summary>
		void CopyTo(ISplineKnotReal3 target);
	}

	/// <summary>
	/// Models a spline knot with a value in R4.
	/// </summary>
	public interface ISplineKnotReal4 : ISplineKnot, ISharedObject, System.IDisposable, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject
	{
		/// <summary>
		/// Gets or sets the value of the knot.
		/// </summary>
		Ixbera.Base.Math.Real4 Value { get; set; }

		/// <summary>
		/// Gets a property corresponding to Value.
		/// </summary>
		Ixbera.Base.Binding.IPropertyReal4 ValueProperty { get; }

		/// <summary>
		/// Copies the data of source into this knot.
		/// </summary>
		void CopyFrom(ISplineKnotReal4 source);

		/// <summary>
		/// Copies the data of this knot into target.
		/// </summary>
		void CopyTo(ISplineKnotReal4 target);
	}

	#endregion spline interfaces

	/// <summary>
	/// Models a mapping between R1 and R3 that allows random access to knots.
	/// </summary>
	/// <seealso cref="ISpline"/>
	/// <seealso cref="ISplineReal3"/>
	/// <since>
	/// 0.4
	/// </since>
	public interface ISplineReal3 : Ixbera.Main.Data.ISpline, Ixbera.Main.Data.ICurveReal3
	{
		#region properties

		/// <summary>
		/// Gets an IEnumerable for enumerating ordered knots.
		/// </summary>
		System.Collections.Generic.IEnumerable<Ixbera.Main.Data.ISplineKnotReal3> Knots { get; }

		#endregion properties

		#region methods

		/// <summary>
		/// Copies the knots of source into this spline.
		/// </summary>
		/// <param name="source">The spline from where to copy the knots.</param>
		void CopyFrom(ISplineReal3 source);

		/// <summary>
		/// Copies the knots of this spline into target.
		/// </summary>
		/// <param name="target">The spline to where to copy the knots.</param>
		void CopyTo(ISplineReal3 target);

		#endregion methods
	}

	/// <summary>
	/// Models a mapping between R1 and R2 that allows random access to knots.
	/// </summary>
	/// <seealso cref="ISpline"/>
	/// <seealso cref="ISplineReal3"/>
	/// <since>
	/// 0.4
	/// </since>
	public interface ISplineReal2 : Ixbera.Main.Data.ISpline, Ixbera.Main.Data.ICurveReal2
	{
		#region properties

		/// <summary>
		/// Gets an IEnumerable for enumerating ordered knots.
		/// </summary>
		System.Collections.Generic.IEnumerable<Ixbera.Main.Data.ISplineKnotReal2> Knots { get; }

		#endregion properties

		#region methods

		/// <summary>
		/// Copies the knots of source into this spline.
		/// </summary>
		/// <param name="source">The spline from where to copy the knots.</param>
		void CopyFrom(ISplineReal2 source);

		/// <summary>
		/// Copies the knots of this spline into target.
		/// </summary>
		/// <param name="target">The spline to where to copy the knots.</param>
		void CopyTo(ISplineReal2 target);

		#endregion methods
	}

	/// <summary>
	/// Models a mapping between R1 and R4 that allows random access to knots.
	/// </summary>
	/// <seealso cref="ISpline"/>
	/// <seealso cref="ISplineReal4"/>
	/// <since>
	/// 0.4
	/// </since>
	public interface ISplineReal4 : Ixbera.Main.Data.ISpline, Ixbera.Main.Data.ICurveReal4
	{
		/// <summary>
		/// Gets a sequence for enumerating ordered knots.
		/// </summary>
		System.Collections.Generic.IEnumerable<Ixbera.Main.Data.ISplineKnotReal4> Knots { get; }

		/// <summary>
		/// Copies the knots of source into this spline.
		/// </summary>
		/// <param name="source">The spline from where to copy the knots.</param>
		void CopyFrom(ISplineReal4 source);

		/// <summary>
		/// Copies the knots of this spline into target.
		/// </summary>
		/// <param name="target">The spline to where to copy the knots.</param>
		void CopyTo(ISplineReal4 target);
	}

	/// <summary>
	/// Models a mapping between R1 and R1 that allows random access to knots.
	/// </summary>
	/// <seealso cref="ISpline"/>
	/// <seealso cref="ISplineReal2"/>
	/// <since>
	/// 0.4
	/// </since>
	public interface ISplineReal : Ixbera.Main.Data.ISpline, Ixbera.Main.Data.ICurveReal
	{
		#region properties

		/// <summary>
		/// Gets an IEnumerable for enumerating ordered knots.
		/// </summary>
		System.Collections.Generic.IEnumerable<Ixbera.Main.Data.ISplineKnotReal> Knots { get; }

		#endregion properties

		#region methods

		/// <summary>
		/// Appends a key with specified parameter and value.
		/// </summary>
		/// <param name="parameter">Parameter of the knot</param>
		/// <param name="value">Value of the knot</param>
		void Append(double parameter, double value);

		/// <summary>
		/// Copies the knots of source into this spline.
		/// </summary>
		/// <param name="source">The spline from where to copy the knots.</param>
		void CopyFrom(ISplineReal source);

		/// <summary>
		/// Copies the knots of this spline into target.
		/// </summary>
		/// <param name="target">The spline to where to copy the knots.</param>
		void CopyTo(ISplineReal target);

		#endregion methods
	}

	/// <summary>
	/// Interface for regular (equidistant) grid points layouts in 3D.
	/// </summary>
	/// <since>
	/// 0.5
	/// </since>
	public interface IRegularGridLayout : Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		#region properties

		/// <summary>
		/// Gets the number of grid points in each coordinate direction.
		/// </summary>
		/// <seealso cref="CellCount"/>
		Ixbera.Base.Math.Natural3 Resolution { get; }

		/// <summary>
		/// Gets the number of cells, which are connected to all grid points.
		/// </summary>
		/// <seealso cref="Resolution"/>
		ulong CellCount { get; }

		/// <summary>
		/// Gets the size of a grid cell.
		/// </summary>
		Ixbera.Base.Math.Real3 CellSize { get; }

		/// <summary>
		/// Gets the smallest enclosing bounding box of all grid points.
		/// </summary>
		Ixbera.Base.Math.AlignedBox Bounds { get; }

		#endregion properties
	}

	/// <summary>
	/// Models a polygon mesh with optional wireframe and surface data.
	/// </summary>
	/// <since>
	/// 0.5
	/// </since>
	public interface IRenderMesh : ISharedObject, System.IDisposable, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject
	{
		#region properties

		/// <summary>
		/// An event that is raised whenever the mesh data is changed.
		/// </summary>
		event System.Action<object> OnDataChanged;

		/// <summary>
		/// Gets the bounding box of all vertices.
		/// </summary>
		Ixbera.Base.Math.AlignedBox Bounds { get; }

		/// <summary>
		/// Gets a value indicating if the instance contains wireframe elements.
		/// </summary>
		bool HasWireframe { get; }

		/// <summary>
		/// Gets a value indicating if the instance contains surface elements.
		/// </summary>
		bool HasSurface { get; }

		/// <summary>
		/// Gets a value indicating if the instance has no wireframe elements and no surface elements.
		/// </summary>
		bool Empty { get; }

		/// <summary>
		/// Gets the number of vertices.
		/// </summary>
		ulong VertexCount { get; }

		/// <summary>
		/// Gets the number of wireframe edges.
		/// </summary>
		ulong WireframeEdgeCount { get; }

		/// <summary>
		/// Gets the number of surface triangles.
		/// </summary>
		ulong SurfaceTriangleCount { get; }

		/// <summary>
		/// Gets the volume of the triangles in the surface LOD layer, assuming counter clockwise oriented triangles and normals
		/// pointing out of the solid. If the triangles aren't oriented consistently (and counter clockwise), false
		/// results are expected.
		/// </summary>
		double SolidVolume { get; }

		/// <summary>
		/// Gets the area of the triangles in the surface LOD layer.
		/// </summary>
		double SurfaceArea { get; }

		/// <summary>
		/// Gets the modulus of the mesh.
		/// </summary>
		double Modulus { get; }

		#endregion properties

		#region methods

		/// <summary>
		/// Copies mesh data from the source into this instance.
		/// </summary>
		/// <param name="source">The source to copy from.</param>
		void CopyFrom(Ixbera.Main.Data.IRenderMesh source);

		/// <summary>
		/// Copies mesh data from this instance into the target.
		/// </summary>
		/// <param name="target">The target to copy to.</param>
		void CopyTo(Ixbera.Main.Data.IRenderMesh target);

		/// <summary>
		/// Applies the specified transformation to the mesh instance.
		/// </summary>
		/// <param name="transform">Specifies the transformation</param>
		void ApplyTransform(WorkspaceTransform transform);

		/// <summary>
		/// Applies a transformation to the mesh instance by translating, rotating and scaling all vertices.
		/// </summary>
		/// <param name="scale">The scaling factors along each coordinate axis.</param>
		/// <param name="rotation">The rotation as quaternion.</param>
		/// <param name="translation">The translation to be added.</param>
		void ApplyTransform(Ixbera.Base.Math.Real3 scale, Ixbera.Base.Math.Quaternion rotation, Ixbera.Base.Math.Real3 translation);

		/// <summary>
		/// Gets the position of the specified vertex.
		/// </summary>
		/// <returns>The vertex position.</returns>
		/// <param name="vertexIndex">Vertex index.</param>
		Ixbera.Base.Math.Real3 GetVertexPosition(ulong vertexIndex);

		/// <summary>
		/// Gets the normal of the specified vertex.
		/// </summary>
		/// <returns>The vertex normal.</returns>
		/// <param name="vertexIndex">Vertex index.</param>
		Ixbera.Base.Math.Real3 GetVertexNormal(ulong vertexIndex);

		/// <summary>
		/// Gets the specified wireframe edge.
		/// </summary>
		/// <returns>The wireframe edge.</returns>
		/// <param name="edgeIndex">Edge index.</param>
		Ixbera.Base.Math.Natural2 GetWireframeEdge(ulong edgeIndex);

		/// <summary>
		/// Gets the specified surface triangle.
		/// </summary>
		/// <returns>The surface triangle.</returns>
		/// <param name="triangleIndex">Triangle index.</param>
		Ixbera.Base.Math.Natural3 GetSurfaceTriangle(ulong triangleIndex);

		/// <summary>
		/// Sets wireframe data of this instance.
		/// </summary>
		/// <param name="vertexCount">Vertex count.</param>
		/// <param name="wireframeEdgeCount">Wireframe edge count.</param>
		/// <param name="vertexPositions">Vertex positions.</param>
		/// <param name="vertexNormals">Vertex normals.</param>
		/// <param name="wireframeEdges">Wireframe edges.</param>
		void SetWireframeData(ulong vertexCount, ulong wireframeEdgeCount, Ixbera.Base.Math.Real3[] vertexPositions, Ixbera.Base.Math.Real3[] vertexNormals, Ixbera.Base.Math.Natural2[] wireframeEdges);

		/// <summary>
		/// Sets surface data of this instance.
		/// </summary>
		/// <param name="vertexCount">Vertex count.</param>
		/// <param name="surfaceTriangleCount">Surface triangle count.</param>
		/// <param name="vertexPositions">Vertex positions.</param>
		/// <param name="vertexNormals">Vertex normals.</param>
		/// <param name="surfaceTriangles">Surface triangles.</param>
		void SetSurfaceData(ulong vertexCount, ulong surfaceTriangleCount, Ixbera.Base.Math.Real3[] vertexPositions, Ixbera.Base.Math.Real3[] vertexNormals, Ixbera.Base.Math.Natural3[] surfaceTriangles);

		/// <summary>
		/// Sets data of this instance.
		/// </summary>
		/// <param name="vertexCount">Vertex count.</param>
		/// <param name="wireframeEdgeCount">Wireframe edge count.</param>
		/// <param name="surfaceTriangleCount">Surface triangle count.</param>
		/// <param name="vertexPositions">Vertex positions.</param>
		/// <param name="vertexNormals">Vertex normals.</param>
		/// <param name="wireframeEdges">Wireframe edges.</param>
		/// <param name="surfaceTriangles">Surface triangles.</param>
		void SetData(ulong vertexCount, ulong wireframeEdgeCount, ulong surfaceTriangleCount, Ixbera.Base.Math.Real3[] vertexPositions, Ixbera.Base.Math.Real3[] vertexNormals, Ixbera.Base.Math.Natural2[] wireframeEdges, Ixbera.Base.Math.Natural3[] surfaceTriangles);

		/// <summary>
		/// Sets the number of vertices and connectivity tables to zero.
		/// </summary>
		void Clear();

		#endregion methods
	}

	/// <summary>
	/// Factory for RenderMesh instances.
	/// </summary>
	public interface IRenderMeshBuilder
	{
		/// <summary>
		/// Creates instance of RenderMesh.
		/// </summary>
		/// <returns>Newly created RenderMesh instance.</returns>
		IRenderMesh Create();
	}

	/// <summary>
	/// Filters a source mesh and writes the result into a target mesh.
	/// </summary>
	public interface IMeshFilter : Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		#region properties

		/// <summary>
		/// Gets or sets the precision.
		/// </summary>
		double Precision { get; set; }

		/// <summary>
		/// Gets or sets the surface feature angle.
		/// </summary>
		double SurfaceFeatureAngle { get; set; }

		/// <summary>
		/// Gets or sets the wireframe feature angle.
		/// </summary>
		double WireframeFeatureAngle { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether surface elements are extracted.
		/// </summary>
		bool SurfaceExtraction { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether wireframe elements are extracted.
		/// </summary>
		bool WireframeExtraction { get; set; }

		/// <summary>
		/// Gets or sets the source mesh.
		/// </summary>
		IRenderMesh SourceMesh { get; set; }

		/// <summary>
		/// Gets or sets the target mesh.
		/// </summary>
		IRenderMesh TargetMesh { get; set; }

		#endregion properties

		#region methods

		/// <summary>
		/// Applies the filter.
		/// </summary>
		/// <returns>The task performing the filter operation.</returns>
		Ixbera.Base.Async.ITask Apply();

		#endregion methods
	}

	/// <summary>
	/// Computes a principal component analysis of a mesh.
	/// </summary>
	public interface IPrincipalComponentAnalysis : Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject
	{
		#region properties

		/// <summary>
		/// Gets or sets the mesh to be analyzed.
		/// </summary>
		IRenderMesh Mesh { get; set; }

		/// <summary>
		/// Gets the centroid.
		/// </summary>
		Ixbera.Base.Math.Real3 Centroid { get; }

		/// <summary>
		/// Gets the eigenvalues.
		/// </summary>
		Ixbera.Base.Math.Real3 Eigenvalues { get; }

		/// <summary>
		/// Gets the eigenvectors.
		/// </summary>
		Ixbera.Base.Math.Real3x3 Eigenvectors { get; }

		/// <summary>
		/// Gets or sets the computation mode.
		/// </summary>
		PCAComputationMode ComputationMode { get; set; }

		/// <summary>
		/// Gets the last error.
		/// </summary>
		string LastError { get; }

		#endregion properties

		#region methods

		/// <summary>
		/// Executes the analysis.
		/// </summary>
		void Execute();

		#endregion methods
	}

	/// <summary>
	/// Provides a tree of faces.
	/// </summary>
	public interface IFaceTree : ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Gets the number of elements.
		/// </summary>
		ulong Count { get; }

		/// <summary>
		/// Gets the depth of the tree.
		/// </summary>
		ulong Depth { get; }

		/// <summary>
		/// Clears the content.
		/// </summary>
		void Clear();
	}

	/// <summary>
	/// Provides a texture interface.
	/// </summary>
	/// <since>
	/// 0.2
	/// </since>
	public interface ITexture2d : Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		#region events

		/// <summary>
		/// An event indicating that the data has changed.
		/// </summary>
		event System.EventHandler DataChanged;

		#endregion events

		#region properties

		/// <summary>
		/// Gets a value indicating whether this instance has allocated memory.
		/// </summary>
		bool Allocated { get; }

		/// <summary>
		/// Gets the resolution, that is the width and height of the texture.
		/// </summary>
		Ixbera.Base.Math.Natural2 Resolution { get; }

		/// <summary>
		/// Gets the size of the texture in pixels.
		/// </summary>
		ulong Size { get; }

		/// <summary>
		/// Gets the default value.
		/// </summary>
		Ixbera.Base.Color DefaultValue { get; }

		/// <summary>
		/// Gets or sets the pixel value at the specified index.
		/// </summary>
		/// <param name="index">Pixel index.</param>
		Ixbera.Base.Color this[ulong index] { get; set; }

		/// <summary>
		/// Gets or sets the pixel value at the specified pixel coordinates.
		/// </summary>
		/// <param name="pixel">Pixel coordinates.</param>
		Ixbera.Base.Color this[Ixbera.Base.Math.Natural2 pixel] { get; set; }

		/// <summary>
		/// Gets or sets the pixel value at the specified x and y coordinates.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		Ixbera.Base.Color this[ulong x, ulong y] { get; set; }

		#endregion properties

		#region methods

		/// <summary>
		/// Gets the value at the specified pixel index.
		/// </summary>
		/// <returns>The pixel value.</returns>
		/// <param name="index">Pixel index.</param>
		Ixbera.Base.Color GetValue(ulong index);

		/// <summary>
		/// Gets the value at the specified pixel.
		/// </summary>
		/// <returns>The pixel value.</returns>
		/// <param name="pixel">Pixel coordinates.</param>
		Ixbera.Base.Color GetValue(Ixbera.Base.Math.Natural2 pixel);

		/// <summary>
		/// Sets the value at the specified pixel index.
		/// </summary>
		/// <param name="index">Pixel index.</param>
		/// <param name="value">Pixel value.</param>
		void SetValue(ulong index, Ixbera.Base.Color value);

		/// <summary>
		/// Sets the value at the specified pixel.
		/// </summary>
		/// <param name="pixel">Pixel coordinates.</param>
		/// <param name="value">Pixel value.</param>
		void SetValue(Ixbera.Base.Math.Natural2 pixel, Ixbera.Base.Color value);

		/// <summary>
		/// Copies data from this instance to an array.
		/// </summary>
		/// <param name="data">Target array.</param>
		void CopyTo(Ixbera.Base.Color[] data);

		/// <summary>
		/// Copies data from this instance to memory.
		/// </summary>
		/// <param name="data">Target memory.</param>
		/// <param name="format">The pixel format to be used in target.</param>
		void CopyTo(System.IntPtr data, Ixbera.Main.Data.PixelFormat format);

		/// <summary>
		/// Copies data to this instance from an array.
		/// </summary>
		/// <param name="data">Source array.</param>
		void CopyFrom(Ixbera.Base.Color[] data);

		/// <summary>
		/// Copies data to this instance from memory.
		/// </summary>
		/// <param name="data">Source memory.</param>
		/// <param name="format">The pixel format to be used in source.</param>
		void CopyFrom(System.IntPtr data, Ixbera.Main.Data.PixelFormat format);

		/// <summary>
		/// Clears the content.
		/// </summary>
		void Clear();

		/// <summary>
		/// Computes the pixel coordinates from the specified pixel index.
		/// </summary>
		/// <param name="index">The pixel index.</param>
		Ixbera.Base.Math.Natural2 IndexToPixel(ulong index);

		/// <summary>
		/// Computes the pixel index from the specified pixel coordinates.
		/// </summary>
		ulong PixelToIndex(Ixbera.Base.Math.Natural2 pixel);

		#endregion methods
	}
}
