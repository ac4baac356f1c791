using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Interop.Common.Data;
using Ixbera.Interop.Geometry.Cascade;
using Ixbera.Interop.Geometry.Design;
using Ixbera.Interop.Geometry.Modeling.Operations;
using Ixbera.Interop.Geometry.Modeling.Primitives;
using Ixbera.Interop.Geometry.Sculpting;
using Ixbera.Main;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Sculpting;

namespace Ixbera.Interop.Geometry
{
	/// <summary>
	/// Provides functions to create modeling kernel objects.
	/// </summary>
	public sealed class ModelingKernel : IModelingKernel
	{
		/// <summary>Create an instance of <see cref="IShapeAnalyzer"/></summary>
		public IShapeAnalyzer CreateShapeAnalyzer()
		{
			// Each Create method returns a new, independent instance; nothing is cached or shared
			// between calls.
			return new ShapeAnalyzer();
		}

		/// <summary>Create an instance of <see cref="IShapeHealer"/></summary>
		public IShapeHealer CreateShapeHealer()
		{
			return new ShapeHealer();
		}

		/// <summary>Create an instance of <see cref="IShapeSimplifier"/></summary>
		public IShapeSimplifier CreateShapeSimplifier()
		{
			return new ShapeSimplifier();
		}

		/// <summary>Create an instance of <see cref="IModelConverter"/></summary>
		public IModelConverter CreateModelConverter()
		{
			return new ModelConverter();
		}

		/// <summary>Create an instance of <see cref="IModelData"/></summary>
		public IModelData CreateModelData()
		{
			return new ModelData();
		}

		/// <summary>Create an instance of <see cref="IDesignShape"/></summary>
		public IDesignShape CreateDesignShape()
		{
			return new DesignShape();
		}

		/// <summary>Create an instance of <see cref="IModelExporter"/></summary>
		public IModelExporter CreateModelExporter()
		{
			return new ModelExporter();
		}

		/// <summary>Create an instance of <see cref="IModelExporterItem"/></summary>
		public IModelExporterItem CreateModelExporterItem()
		{
			return new ModelExporterItem();
		}

		/// <summary>Create an instance of <see cref="IImporterFragmentItem"/></summary>
		public IImporterFragmentItem CreateImporterFragmentItem()
		{
			return new ImporterFragmentItem();
		}

		/// <summary>Create an instance of <see cref="IImporterSolidItem"/></summary>
		public IImporterSolidItem CreateImporterSolidItem()
		{
			return new ImporterSolidItem();
		}

		/// <summary>Create an instance of <see cref="IImporterGroupItem"/></summary>
		public IImporterGroupItem CreateImporterGroupItem()
		{
			return new ImporterGroupItem();
		}

		/// <summary>Create an instance of <see cref="IImporterInstanceItem"/></summary>
		public IImporterInstanceItem CreateImporterInstanceItem()
		{
			return new ImporterInstanceItem();
		}

		/// <summary>Create an instance of <see cref="IExporterModelItem"/></summary>
		public IExporterModelItem CreateExporterModelItem()
		{
			return new ExporterModelItem();
		}

		/// <summary>Create an instance of <see cref="IExporterInstanceItem"/></summary>
		public IExporterInstanceItem CreateExporterInstanceItem()
		{
			return new ExporterInstanceItem();
		}

		/// <summary>Create an instance of <see cref="IProfileData"/></summary>
		public IProfileData CreateProfileData()
		{
			return new ProfileData();
		}

		/// <summary>Create an instance of <see cref="IProfileBuilder"/></summary>
		public IProfileBuilder CreateProfileBuilder()
		{
			return new ProfileBuilder();
		}

		/// <summary>Create an instance of <see cref="IDownsprueBuilder"/></summary>
		public IDownsprueBuilder CreateDownsprueBuilder()
		{
			return new DownsprueBuilder();
		}

		/// <summary>Create an instance of <see cref="IFilterBuilder"/></summary>
		public IFilterBuilder CreateFilterBuilder()
		{
			return new FilterBuilder();
		}

		/// <summary>Create an instance of <see cref="IStraightBuilder"/></summary>
		public IStraightBuilder CreateStraightBuilder()
		{
			return new StraightBuilder();
		}

		/// <summary>Create an instance of <see cref="IEndBuilder"/></summary>
		public IEndBuilder CreateEndBuilder()
		{
			return new EndBuilder();
		}

		/// <summary>Create an instance of <see cref="IFunnelBuilder"/></summary>
		public IFunnelBuilder CreateFunnelBuilder()
		{
			return new FunnelBuilder();
		}

		/// <summary>Create an instance of <see cref="IJointBuilder"/></summary>
		public IJointBuilder CreateJointBuilder()
		{
			return new JointBuilder();
		}

		/// <summary>Create an instance of <see cref="ISlopeBuilder"/></summary>
		public ISlopeBuilder CreateSlopeBuilder()
		{
			return new SlopeBuilder();
		}

		/// <summary>Create an instance of <see cref="IFeederConeBuilder"/></summary>
		public IFeederConeBuilder CreateFeederConeBuilder()
		{
			return new FeederConeBuilder();
		}

		/// <summary>Create an instance of <see cref="IFeederVerticalBuilder"/></summary>
		public IFeederVerticalBuilder CreateFeederVerticalBuilder()
		{
			return new FeederVerticalBuilder();
		}

		/// <summary>Create an instance of <see cref="IBooleanOperation"/></summary>
		public IBooleanOperation CreateBooleanOperation(
			IDenseDataField<UniqueId> firstIncidenceField,
			IDenseScalarField<double> firstProximityField,
			IDenseDataField<UniqueId> secondIncidenceField,
			IDenseScalarField<double> secondProximityField,
			IDenseDataField<UniqueId> outputIncidenceField,
			IDenseScalarField<double> outputProximityField)
		{
			// The six fields are passed through unchanged; the first two pairs are the operands
			// and the last pair receives the result, so argument order must not be swapped.
			return new BooleanOperation(firstIncidenceField, firstProximityField, secondIncidenceField, secondProximityField, outputIncidenceField, outputProximityField);
		}

		/// <summary>Create an instance of <see cref="ISculptingToolbox"/></summary>
		public ISculptingToolbox CreateSculptingToolbox(
			IDenseDataField<UniqueId> fieldGeometry,
			IDenseScalarField<double> fieldProximity,
			ISparseDataField<UniqueId> incrementalGeometry,
			ISparseScalarField<double> incrementalProximity)
		{
			// The dense fields hold the full geometry and proximity, while the sparse fields
			// collect the changes made by the sculpting tools.
			return new Sculpting.Toolbox(fieldGeometry, fieldProximity, incrementalGeometry, incrementalProximity);
		}

		/// <summary>Create an instance of <see cref="IModelImporter"/></summary>
		public IModelImporter CreateModelImporter()
		{
			return new ModelImporter();
		}

		/// <summary>Create an instance of <see cref="IImporter"/></summary>
		public IImporter CreateImporter()
		{
			return new Importer();
		}

		/// <summary>Create an instance of <see cref="IRenderMesh"/></summary>
		public IRenderMesh CreateRenderMesh()
		{
			return new RenderMesh();
		}

		/// <summary>
		/// These builders are returned as their concrete interop types through the Main.Modeling
		/// names, unlike the interface-typed methods above.
		/// </summary>
		public Main.Modeling.Operations.DecompositionBuilder CreateOperationDecompositionBuilder()
		{
			return new DecompositionBuilder();
		}

		public Main.Modeling.Operations.DifferenceBuilder CreateOperationDifferenceBuilder()
		{
			return new DifferenceBuilder();
		}

		public Main.Modeling.Operations.IntersectionBuilder CreateOperationIntersectionBuilder()
		{
			return new IntersectionBuilder();
		}

		public Main.Modeling.Operations.SubtractionBuilder CreateOperationSubtractionBuilder()
		{
			return new SubtractionBuilder();
		}

		public Main.Modeling.Operations.UnionBuilder CreateOperationUnionBuilder()
		{
			return new UnionBuilder();
		}

		public Main.Modeling.Primitives.ConeBuilder CreatePrimitiveConeBuilder()
		{
			return new ConeBuilder();
		}

		public Main.Modeling.Primitives.CubeBuilder CreatePrimitiveCubeBuilder()
		{
			return new CubeBuilder();
		}

		public Main.Modeling.Primitives.CuboidBuilder CreatePrimitiveCuboidBuilder()
		{
			return new CuboidBuilder();
		}

		public Main.Modeling.Primitives.CylinderBuilder CreatePrimitiveCylinderBuilder()
		{
			return new CylinderBuilder();
		}

		public Main.Modeling.Primitives.EllipsoidBuilder CreatePrimitiveEllipsoidBuilder()
		{
			return new EllipsoidBuilder();
		}

		public Main.Modeling.Primitives.FrustumBuilder CreatePrimitiveFrustumBuilder()
		{
			return new FrustumBuilder();
		}

		public Main.Modeling.Primitives.PrismBuilder CreatePrimitivePrismBuilder()
		{
			return new PrismBuilder();
		}

		public Main.Modeling.Primitives.PyramidBuilder CreatePrimitivePyramidBuilder()
		{
			return new PyramidBuilder();
		}

		public Main.Modeling.Primitives.SphereBuilder CreatePrimitiveSphereBuilder()
		{
			return new SphereBuilder();
		}

		public Main.Modeling.Primitives.TorusBuilder CreatePrimitiveTorusBuilder()
		{
			return new TorusBuilder();
		}
	}
}
