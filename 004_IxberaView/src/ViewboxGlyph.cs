/*
 * Shows one vector glyph, chosen by an enum value, inside a WPF content control and tints it with
 * two brushes. CreateContent runs when the control is initialized and again whenever the Glyph
 * property changes. It turns the enum into a new GlyphBase instance, binds that instance's two
 * tint properties to the control's own PrimaryTint and SecondaryTint, and sets the instance as
 * Content. Changing a tint therefore flows through those bindings to the glyph already shown,
 * while changing Glyph replaces the content object. All three properties take part in WPF property
 * value inheritance and are marked as affecting rendering.
 */
using Ixbera.Base.Binding;
using Ixbera.View.Abstractions;
using Ixbera.View.Glyphs;

using System;
using System.Windows;
using System.Windows.Media;

namespace Ixbera.View
{
	namespace Forms
	{
		/// <summary>
		/// Holds exactly one glyph as its Content at a time. The glyph is rebuilt from scratch on
		/// each Glyph change rather than reconfigured in place.
		/// </summary>
		public class ViewboxGlyph : System.Windows.Controls.ContentControl
		{
			/// <summary>
			/// Defaults to GlyphType.None, so a control that never sets Glyph still gets content:
			/// the None glyph. The change callback only fires when the effective value actually
			/// changes. Assigning the same enum value again does not rebuild the content. Because
			/// of the Inherits flag, a value can also arrive through inheritance and trigger a
			/// rebuild.
			/// </summary>
			public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register
			(
				"Glyph",
				typeof(GlyphType),
				typeof(ViewboxGlyph),
				new FrameworkPropertyMetadata(GlyphType.None, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits, OnGlyphPropertyChanged)
			);

			/// <summary>
			/// The default is one SolidColorBrush created once, when the type is first loaded. It
			/// is shared by every ViewboxGlyph that does not set its own PrimaryTint, so that
			/// default brush must not be changed in place. Unlike Glyph, this property has no
			/// change callback: tint changes reach the glyph only through the binding made in
			/// CreateContent.
			/// </summary>
			public static readonly DependencyProperty PrimaryTintProperty = DependencyProperty.Register
			(
				"PrimaryTint",
				typeof(Brush),
				typeof(ViewboxGlyph),
				new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Cyan), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits)
			);

			/// <summary>
			/// Same pattern as PrimaryTint, with its own shared default brush. It reaches the glyph
			/// through a second binding made in CreateContent rather than through a change
			/// callback.
			/// </summary>
			public static readonly DependencyProperty SecondaryTintProperty = DependencyProperty.Register
			(
				"SecondaryTint",
				typeof(Brush),
				typeof(ViewboxGlyph),
				new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Magenta), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits)
			);

			/// <summary>
			/// XAML and bindings call GetValue and SetValue on GlyphProperty directly and bypass
			/// this wrapper. Any logic added to the getter or setter would not run in those cases;
			/// reactions to changes belong in OnGlyphPropertyChanged.
			/// </summary>
			public GlyphType Glyph
			{
				get { return (GlyphType)GetValue(GlyphProperty); }
				set { SetValue(GlyphProperty, value); }
			}

			/// <summary>
			/// Plain wrapper over PrimaryTintProperty. The glyph never reads this wrapper; it
			/// receives the value through the binding created in CreateContent.
			/// </summary>
			public Brush PrimaryTint
			{
				get { return (Brush)GetValue(PrimaryTintProperty); }
				set { SetValue(PrimaryTintProperty, value); }
			}

			/// <summary>
			/// Plain wrapper over SecondaryTintProperty, bound into the glyph the same way as
			/// PrimaryTint.
			/// </summary>
			public Brush SecondaryTint
			{
				get { return (Brush)GetValue(SecondaryTintProperty); }
				set { SetValue(SecondaryTintProperty, value); }
			}


			/// <summary>
			/// Runs once per type, before any instance is created.
			/// </summary>
			static ViewboxGlyph()
			{
				// Makes WPF look up the default theme style by the ViewboxGlyph type instead of
				// inheriting the ContentControl style key. Without this, the control would be
				// styled like a plain ContentControl.
				DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewboxGlyph), new FrameworkPropertyMetadata(typeof(ViewboxGlyph)));
			}

			/// <summary>
			/// Builds the initial content once the element has finished initializing. This covers a
			/// control whose Glyph was never changed from its default, where the change callback
			/// never fires.
			/// </summary>
			protected override void OnInitialized(EventArgs e)
			{
				// The base call raises the Initialized event. Content is built after it, so
				// handlers of that event run before the glyph exists.
				base.OnInitialized(e);

				// If Glyph was set in markup, OnGlyphPropertyChanged already built content during
				// loading. This call builds it again, and the new glyph replaces the earlier one
				// as Content.
				CreateContent(this);
			}

			/// <summary>
			/// Maps each enum value to a newly constructed glyph element. A fresh instance per call
			/// matters because a WPF element can have only one logical parent, so two controls
			/// cannot share one glyph object. For example, GlyphType.ItemAdd yields a new ItemAdd
			/// and GlyphType.None yields a new None.
			/// </summary>
			private static GlyphBase CreateGlyph(GlyphType glyph)
			{
				// Cases are listed roughly alphabetically. A GlyphType member without a case here
				// does not fail; it falls to the default branch and silently shows the None glyph.
				// New enum members need a matching case to appear.
				switch (glyph)
				{
					case GlyphType.AnalysisBoundaryCondition: return new AnalysisBoundaryCondition();
					case GlyphType.AnalysisDataCastingMaterial: return new AnalysisDataCastingMaterial();
					case GlyphType.AnalysisDataDomain: return new AnalysisDataDomain();
					case GlyphType.AnalysisDataExothermicMaterial: return new AnalysisDataExothermicMaterial();
					case GlyphType.AnalysisDataHeatExchangeDevice: return new AnalysisDataHeatExchangeDevice();
					case GlyphType.AnalysisDataMaterialArchive: return new AnalysisDataMaterialArchive();
					case GlyphType.AnalysisDataMoldingMaterial: return new AnalysisDataMoldingMaterial();
					case GlyphType.AnalysisDataOtherFluid: return new AnalysisDataOtherFluid();
					case GlyphType.AnalysisIsosurface: return new AnalysisIsosurface();
					case GlyphType.AnalysisProjection: return new AnalysisProjection();
					case GlyphType.ApplicationAbout: return new ApplicationAbout();
					case GlyphType.ApplicationExit: return new ApplicationExit();
					case GlyphType.ApplicationLicense: return new ApplicationLicense();
					case GlyphType.ApplicationManual: return new ApplicationManual();
					case GlyphType.ApplicationOptions: return new ApplicationOptions();
					case GlyphType.ApplicationSupport: return new ApplicationSupport();
					case GlyphType.ApplicationWebsite: return new ApplicationWebsite();
					case GlyphType.AssetDatabase: return new AssetDatabase();
					case GlyphType.AssetLoad: return new AssetLoad();
					case GlyphType.AssetLoadedFalse: return new AssetLoadedFalse();
					case GlyphType.AssetLoadedTrue: return new AssetLoadedTrue();
					case GlyphType.AssetUnload: return new AssetUnload();
					case GlyphType.BatchProcessing: return new BatchProcessing();
					case GlyphType.BoundsAdjust: return new BoundsAdjust();
					case GlyphType.ButtonArrowDown: return new ButtonArrowDown();
					case GlyphType.ButtonArrowLeft: return new ButtonArrowLeft();
					case GlyphType.ButtonArrowRight: return new ButtonArrowRight();
					case GlyphType.ButtonArrowUp: return new ButtonArrowUp();
					case GlyphType.ButtonRedo: return new ButtonRedo();
					case GlyphType.ButtonRepeat: return new ButtonRepeat();
					case GlyphType.ButtonUndo: return new ButtonUndo();
					case GlyphType.CameraAdjust: return new CameraAdjust();
					case GlyphType.CameraAngle: return new CameraAngle();
					case GlyphType.CameraProjectionOrthographic: return new CameraProjectionOrthographic();
					case GlyphType.CameraProjectionPerspective: return new CameraProjectionPerspective();
					case GlyphType.CameraViewBack: return new CameraViewBack();
					case GlyphType.CameraViewBottom: return new CameraViewBottom();
					case GlyphType.CameraViewFront: return new CameraViewFront();
					case GlyphType.CameraViewLeft: return new CameraViewLeft();
					case GlyphType.CameraViewOblique: return new CameraViewOblique();
					case GlyphType.CameraViewRight: return new CameraViewRight();
					case GlyphType.CameraViewTop: return new CameraViewTop();
					case GlyphType.ConsoleClear: return new ConsoleClear();
					case GlyphType.ConsoleExecute: return new ConsoleExecute();
					case GlyphType.ConsoleScripting: return new ConsoleScripting();
					case GlyphType.ConsoleTimestamps: return new ConsoleTimestamps();
					case GlyphType.CurveCenter: return new CurveCenter();
					case GlyphType.CurveExport: return new CurveExport();
					case GlyphType.CurveReset: return new CurveReset();
					case GlyphType.DemoldingDirectionAngle: return new DemoldingDirectionAngle();
					case GlyphType.DemoldingPlaneAngle: return new DemoldingPlaneAngle();
					case GlyphType.DemoldingPlaneOverview: return new DemoldingPlaneOverview();
					case GlyphType.DesignBindConstraints: return new DesignBindConstraints();
					case GlyphType.DesignCavity: return new DesignCavity();
					case GlyphType.DesignChillFrustum: return new DesignChillFrustum();
					case GlyphType.DesignChillStraight: return new DesignChillStraight();
					case GlyphType.DesignComponents: return new DesignComponents();
					case GlyphType.DesignConstraintLine: return new DesignConstraintLine();
					case GlyphType.DesignConstraintPlane: return new DesignConstraintPlane();
					case GlyphType.DesignConstraintPoint: return new DesignConstraintPoint();
					case GlyphType.DesignCreateEdge: return new DesignCreateEdge();
					case GlyphType.DesignCreateOrigin: return new DesignCreateOrigin();
					case GlyphType.DesignCreateVertex: return new DesignCreateVertex();
					case GlyphType.DesignEditorBasics: return new DesignEditorBasics();
					case GlyphType.DesignEditorConstraints: return new DesignEditorConstraints();
					case GlyphType.DesignEditorExport: return new DesignEditorExport();
					case GlyphType.DesignEditorLayout: return new DesignEditorLayout();
					case GlyphType.DesignEditorOverview: return new DesignEditorOverview();
					case GlyphType.DesignEditorProperties: return new DesignEditorProperties();
					case GlyphType.DesignExtendGraph: return new DesignExtendGraph();
					case GlyphType.DesignFeederCone: return new DesignFeederCone();
					case GlyphType.DesignFeederSideTrapezoid: return new DesignFeederSideTrapezoid();
					case GlyphType.DesignFeederTopCone: return new DesignFeederTopCone();
					case GlyphType.DesignFeederTopTrapezoid: return new DesignFeederTopTrapezoid();
					case GlyphType.DesignGroup: return new DesignGroup();
					case GlyphType.DesignGroupEdit: return new DesignGroupEdit();
					case GlyphType.DesignLinkEnd: return new DesignLinkEnd();
					case GlyphType.DesignLinkFunnel: return new DesignLinkFunnel();
					case GlyphType.DesignLinkJoint: return new DesignLinkJoint();
					case GlyphType.DesignLinkSlope: return new DesignLinkSlope();
					case GlyphType.DesignMergeAtCenter: return new DesignMergeAtCenter();
					case GlyphType.DesignMergeIntoActive: return new DesignMergeIntoActive();
					case GlyphType.DesignModeInteraction: return new DesignModeInteraction();
					case GlyphType.DesignModeRotation: return new DesignModeRotation();
					case GlyphType.DesignModeScaling: return new DesignModeScaling();
					case GlyphType.DesignModeSelection: return new DesignModeSelection();
					case GlyphType.DesignModeTranslation: return new DesignModeTranslation();
					case GlyphType.DesignMold: return new DesignMold();
					case GlyphType.DesignMove: return new DesignMove();
					case GlyphType.DesignPart: return new DesignPart();
					case GlyphType.DesignPathCurve: return new DesignPathCurve();
					case GlyphType.DesignPathDownsprue: return new DesignPathDownsprue();
					case GlyphType.DesignPathFilter: return new DesignPathFilter();
					case GlyphType.DesignPathStraight: return new DesignPathStraight();
					case GlyphType.DesignRemoveObject: return new DesignRemoveObject();
					case GlyphType.DesignShowConstraints: return new DesignShowConstraints();
					case GlyphType.DesignShowEdges: return new DesignShowEdges();
					case GlyphType.DesignShowVertices: return new DesignShowVertices();
					case GlyphType.DesignSplitEdge: return new DesignSplitEdge();
					case GlyphType.DesignTools: return new DesignTools();
					case GlyphType.DesignUnbindConstraints: return new DesignUnbindConstraints();
					case GlyphType.DesignUngroup: return new DesignUngroup();
					case GlyphType.DialogAccept: return new DialogAccept();
					case GlyphType.DialogColor: return new DialogColor();
					case GlyphType.DialogFailure: return new DialogFailure();
					case GlyphType.DialogInput: return new DialogInput();
					case GlyphType.DialogQuestion: return new DialogQuestion();
					case GlyphType.DialogReject: return new DialogReject();
					case GlyphType.DialogReport: return new DialogReport();
					case GlyphType.DialogWarning: return new DialogWarning();
					case GlyphType.DirectionCustom: return new DirectionCustom();
					case GlyphType.DirectionNegativeX: return new DirectionNegativeX();
					case GlyphType.DirectionNegativeY: return new DirectionNegativeY();
					case GlyphType.DirectionNegativeZ: return new DirectionNegativeZ();
					case GlyphType.DirectionPositiveX: return new DirectionPositiveX();
					case GlyphType.DirectionPositiveY: return new DirectionPositiveY();
					case GlyphType.DirectionPositiveZ: return new DirectionPositiveZ();
					case GlyphType.DirectoryRecursiveFalse: return new DirectoryRecursiveFalse();
					case GlyphType.DirectoryRecursiveTrue: return new DirectoryRecursiveTrue();
					case GlyphType.DiscretizationResolutionHigh: return new DiscretizationResolutionHigh();
					case GlyphType.DiscretizationResolutionLow: return new DiscretizationResolutionLow();
					case GlyphType.DiscretizationResolutionMax: return new DiscretizationResolutionMax();
					case GlyphType.DiscretizationResolutionMedium: return new DiscretizationResolutionMedium();
					case GlyphType.DiscretizationResolutionMin: return new DiscretizationResolutionMin();
					case GlyphType.DiscretizationResolutionVeryHigh: return new DiscretizationResolutionVeryHigh();
					case GlyphType.DiscretizationResolutionVeryLow: return new DiscretizationResolutionVeryLow();
					case GlyphType.EditorAnalysis: return new EditorAnalysis();
					case GlyphType.EditorBounds: return new EditorBounds();
					case GlyphType.EditorClose: return new EditorClose();
					case GlyphType.EditorConsole: return new EditorConsole();
					case GlyphType.EditorConstruction: return new EditorConstruction();
					case GlyphType.EditorDiscretization: return new EditorDiscretization();
					case GlyphType.EditorFeedingZones: return new EditorFeedingZones();
					case GlyphType.EditorImport: return new EditorImport();
					case GlyphType.EditorMultiScreen: return new EditorMultiScreen();
					case GlyphType.EditorPresentation: return new EditorPresentation();
					case GlyphType.EditorSculpting: return new EditorSculpting();
					case GlyphType.EditorTree: return new EditorTree();
					case GlyphType.EditorViewportDouble: return new EditorViewportDouble();
					case GlyphType.EditorViewportSingle: return new EditorViewportSingle();
					case GlyphType.EditorViewportTriple: return new EditorViewportTriple();
					case GlyphType.EntityCamera: return new EntityCamera();
					case GlyphType.EntityClear: return new EntityClear();
					case GlyphType.EntityCreate: return new EntityCreate();
					case GlyphType.EntityLink: return new EntityLink();
					case GlyphType.EntityModel: return new EntityModel();
					case GlyphType.EntitySelect: return new EntitySelect();
					case GlyphType.EntityView: return new EntityView();
					case GlyphType.EnumDecrement: return new EnumDecrement();
					case GlyphType.EnumIncrement: return new EnumIncrement();
					case GlyphType.FeatureConstructiveSolidGeometry: return new FeatureConstructiveSolidGeometry();
					case GlyphType.FeatureGatingAndFeedingDesign: return new FeatureGatingAndFeedingDesign();
					case GlyphType.FeatureGeometricAnalysis: return new FeatureGeometricAnalysis();
					case GlyphType.FeatureMaterialDatabase: return new FeatureMaterialDatabase();
					case GlyphType.FeatureModulusCalculation: return new FeatureModulusCalculation();
					case GlyphType.FeatureNone: return new FeatureNone();
					case GlyphType.FeaturePluginsAndScripting: return new FeaturePluginsAndScripting();
					case GlyphType.FeatureSculptingToolkit: return new FeatureSculptingToolkit();
					case GlyphType.FeatureThermalSimulation: return new FeatureThermalSimulation();
					case GlyphType.FeedingZonesAdjustFeeder: return new FeedingZonesAdjustFeeder();
					case GlyphType.FeedingZonesAssignSubdomain: return new FeedingZonesAssignSubdomain();
					case GlyphType.FeedingZonesCreateFromHotspots: return new FeedingZonesCreateFromHotspots();
					case GlyphType.FeedingZonesUpdateModulus: return new FeedingZonesUpdateModulus();
					case GlyphType.FileCompression: return new FileCompression();
					case GlyphType.FileEncryption: return new FileEncryption();
					case GlyphType.FileTemplate: return new FileTemplate();
					case GlyphType.GeometryBuild: return new GeometryBuild();
					case GlyphType.GeometryMeshFilter: return new GeometryMeshFilter();
					case GlyphType.GraticuleSnappingFalse: return new GraticuleSnappingFalse();
					case GlyphType.GraticuleSnappingTrue: return new GraticuleSnappingTrue();
					case GlyphType.GraticuleVisibleFalse: return new GraticuleVisibleFalse();
					case GlyphType.GraticuleVisibleTrue: return new GraticuleVisibleTrue();
					case GlyphType.HeaderClose: return new HeaderClose();
					case GlyphType.HeaderDetails: return new HeaderDetails();
					case GlyphType.HeaderManual: return new HeaderManual();
					case GlyphType.ImageCenterView: return new ImageCenterView();
					case GlyphType.ImageCropTarget: return new ImageCropTarget();
					case GlyphType.ImageResetSource: return new ImageResetSource();
					case GlyphType.ImageSnapToSource: return new ImageSnapToSource();
					case GlyphType.ImageSnapToTarget: return new ImageSnapToTarget();
					case GlyphType.InputLocked: return new InputLocked();
					case GlyphType.InputUnlocked: return new InputUnlocked();
					case GlyphType.InstanceCastPart: return new InstanceCastPart();
					case GlyphType.InstanceChillInsert: return new InstanceChillInsert();
					case GlyphType.InstanceFeederSleeve: return new InstanceFeederSleeve();
					case GlyphType.InstanceFeederVolume: return new InstanceFeederVolume();
					case GlyphType.InstanceGatingSystem: return new InstanceGatingSystem();
					case GlyphType.InstanceMoldSection: return new InstanceMoldSection();
					case GlyphType.InstanceSandCore: return new InstanceSandCore();
					case GlyphType.InstanceUnknownObject: return new InstanceUnknownObject();
					case GlyphType.ItemAdd: return new ItemAdd();
					case GlyphType.ItemApply: return new ItemApply();
					case GlyphType.ItemAuto: return new ItemAuto();
					case GlyphType.ItemClear: return new ItemClear();
					case GlyphType.ItemCreate: return new ItemCreate();
					case GlyphType.ItemCut: return new ItemCut();
					case GlyphType.ItemDownload: return new ItemDownload();
					case GlyphType.ItemDuplicate: return new ItemDuplicate();
					case GlyphType.ItemEdit: return new ItemEdit();
					case GlyphType.ItemFilter: return new ItemFilter();
					case GlyphType.ItemGroup: return new ItemGroup();
					case GlyphType.ItemMarkAll: return new ItemMarkAll();
					case GlyphType.ItemMarkedFalse: return new ItemMarkedFalse();
					case GlyphType.ItemMarkedTrue: return new ItemMarkedTrue();
					case GlyphType.ItemMarkNone: return new ItemMarkNone();
					case GlyphType.ItemMove: return new ItemMove();
					case GlyphType.ItemRemove: return new ItemRemove();
					case GlyphType.ItemReplicate: return new ItemReplicate();
					case GlyphType.ItemSelect: return new ItemSelect();
					case GlyphType.ItemShowAll: return new ItemShowAll();
					case GlyphType.ItemShowNone: return new ItemShowNone();
					case GlyphType.ItemSortAscending: return new ItemSortAscending();
					case GlyphType.ItemSortDescending: return new ItemSortDescending();
					case GlyphType.ItemStepIn: return new ItemStepIn();
					case GlyphType.ItemStepOut: return new ItemStepOut();
					case GlyphType.ItemUpdate: return new ItemUpdate();
					case GlyphType.ItemUpload: return new ItemUpload();
					case GlyphType.LicensingDongle: return new LicensingDongle();
					case GlyphType.LicensingLogout: return new LicensingLogout();
					case GlyphType.LicensingRenewal: return new LicensingRenewal();
					case GlyphType.LicensingServer: return new LicensingServer();
					case GlyphType.LicensingUplink: return new LicensingUplink();
					case GlyphType.LocatorVisibleFalse: return new LocatorVisibleFalse();
					case GlyphType.LocatorVisibleTrue: return new LocatorVisibleTrue();
					case GlyphType.LogicalFalse: return new LogicalFalse();
					case GlyphType.LogicalTrue: return new LogicalTrue();
					case GlyphType.LogValueHighestCourantNumber: return new LogValueHighestCourantNumber();
					case GlyphType.LogValueHighestThermalDiffusivity: return new LogValueHighestThermalDiffusivity();
					case GlyphType.LogValueOverheadEquationSetup: return new LogValueOverheadEquationSetup();
					case GlyphType.LogValueOverheadNumericalSolution: return new LogValueOverheadNumericalSolution();
					case GlyphType.LogValueOverheadPostProcessing: return new LogValueOverheadPostProcessing();
					case GlyphType.LogValueOverheadTimeStep: return new LogValueOverheadTimeStep();
					case GlyphType.LogValueProcessTimeElapsed: return new LogValueProcessTimeElapsed();
					case GlyphType.LogValueProcessTimeIncrement: return new LogValueProcessTimeIncrement();
					case GlyphType.LogValueSimulationProgress: return new LogValueSimulationProgress();
					case GlyphType.LogValueSolverIterations: return new LogValueSolverIterations();
					case GlyphType.LogValueSolverResidual: return new LogValueSolverResidual();
					case GlyphType.LogValueTemperatureAtLocation: return new LogValueTemperatureAtLocation();
					case GlyphType.LogValueTemperatureInDomain: return new LogValueTemperatureInDomain();
					case GlyphType.MainMenuEditor: return new MainMenuEditor();
					case GlyphType.MainMenuProjects: return new MainMenuProjects();
					case GlyphType.MainMenuStart: return new MainMenuStart();
					case GlyphType.MaterialFractionSolid: return new MaterialFractionSolid();
					case GlyphType.MaterialSpecificEnthalpy: return new MaterialSpecificEnthalpy();
					case GlyphType.MaterialSpecificHeatCapacity: return new MaterialSpecificHeatCapacity();
					case GlyphType.MaterialSpecificReactionHeat: return new MaterialSpecificReactionHeat();
					case GlyphType.MaterialThermalConductivity: return new MaterialThermalConductivity();
					case GlyphType.MaterialVolumetricMassDensity: return new MaterialVolumetricMassDensity();
					case GlyphType.MenuAnnotations: return new MenuAnnotations();
					case GlyphType.MenuModeling: return new MenuModeling();
					case GlyphType.MenuMold: return new MenuMold();
					case GlyphType.ModelCategoryCasting: return new ModelCategoryCasting();
					case GlyphType.ModelCategoryMold: return new ModelCategoryMold();
					case GlyphType.ModelConverter: return new ModelConverter();
					case GlyphType.ModelConverterPresetHigh: return new ModelConverterPresetHigh();
					case GlyphType.ModelConverterPresetLow: return new ModelConverterPresetLow();
					case GlyphType.ModelConverterPresetMedium: return new ModelConverterPresetMedium();
					case GlyphType.ModelingOperationDecomposition: return new ModelingOperationDecomposition();
					case GlyphType.ModelingOperationDifference: return new ModelingOperationDifference();
					case GlyphType.ModelingOperationIntersection: return new ModelingOperationIntersection();
					case GlyphType.ModelingOperationSubtraction: return new ModelingOperationSubtraction();
					case GlyphType.ModelingOperationUnion: return new ModelingOperationUnion();
					case GlyphType.ModelingOrientation: return new ModelingOrientation();
					case GlyphType.ModelingPrimitiveCone: return new ModelingPrimitiveCone();
					case GlyphType.ModelingPrimitiveCube: return new ModelingPrimitiveCube();
					case GlyphType.ModelingPrimitiveCuboid: return new ModelingPrimitiveCuboid();
					case GlyphType.ModelingPrimitiveCylinder: return new ModelingPrimitiveCylinder();
					case GlyphType.ModelingPrimitiveEllipsoid: return new ModelingPrimitiveEllipsoid();
					case GlyphType.ModelingPrimitiveFrustum: return new ModelingPrimitiveFrustum();
					case GlyphType.ModelingPrimitivePrism: return new ModelingPrimitivePrism();
					case GlyphType.ModelingPrimitivePyramid: return new ModelingPrimitivePyramid();
					case GlyphType.ModelingPrimitives: return new ModelingPrimitives();
					case GlyphType.ModelingPrimitiveSphere: return new ModelingPrimitiveSphere();
					case GlyphType.ModelingPrimitiveTorus: return new ModelingPrimitiveTorus();
					case GlyphType.NavigateBack: return new NavigateBack();
					case GlyphType.NavigateBackSmall: return new NavigateBackSmall();
					// The explicit None case and the default branch both produce the None glyph.
					// An unset Glyph and an unmatched value look the same on screen.
					case GlyphType.None: return new None();
					case GlyphType.PanelProject: return new PanelProject();
					case GlyphType.ProjectClose: return new ProjectClose();
					case GlyphType.ProjectExportToJson: return new ProjectExportToJson();
					case GlyphType.ProjectMerge: return new ProjectMerge();
					case GlyphType.ProjectNew: return new ProjectNew();
					case GlyphType.ProjectNewAnalysis: return new ProjectNewAnalysis();
					case GlyphType.ProjectNewDesign: return new ProjectNewDesign();
					case GlyphType.ProjectNewSculpting: return new ProjectNewSculpting();
					case GlyphType.ProjectOpen: return new ProjectOpen();
					case GlyphType.ProjectSave: return new ProjectSave();
					case GlyphType.ProjectSaveAsCopy: return new ProjectSaveAsCopy();
					case GlyphType.ProjectSaveAsTemplate: return new ProjectSaveAsTemplate();
					case GlyphType.ProjectSavingDisabled: return new ProjectSavingDisabled();
					case GlyphType.ProtectionDongleAvailable: return new ProtectionDongleAvailable();
					case GlyphType.ProtectionDongleUnavailable: return new ProtectionDongleUnavailable();
					case GlyphType.ProtectionUplinkAvailable: return new ProtectionUplinkAvailable();
					case GlyphType.ProtectionUplinkUnavailable: return new ProtectionUplinkUnavailable();
					case GlyphType.RotationAngle90: return new RotationAngle90();
					case GlyphType.RotationAngle180: return new RotationAngle180();
					case GlyphType.RotationAngle270: return new RotationAngle270();
					case GlyphType.RotationAxisX: return new RotationAxisX();
					case GlyphType.RotationAxisY: return new RotationAxisY();
					case GlyphType.RotationAxisZ: return new RotationAxisZ();
					case GlyphType.SculptingApplyOffset: return new SculptingApplyOffset();
					case GlyphType.SculptingBrushDeflate: return new SculptingBrushDeflate();
					case GlyphType.SculptingBrushFlatten: return new SculptingBrushFlatten();
					case GlyphType.SculptingBrushInflate: return new SculptingBrushInflate();
					case GlyphType.SculptingBrushNone: return new SculptingBrushNone();
					case GlyphType.SculptingBrushSmoothen: return new SculptingBrushSmoothen();
					case GlyphType.SculptingOperationMerge: return new SculptingOperationMerge();
					case GlyphType.SculptingOperationSubtract: return new SculptingOperationSubtract();
					case GlyphType.SculptingRedo: return new SculptingRedo();
					case GlyphType.SculptingUndo: return new SculptingUndo();
					case GlyphType.SecurityAuthentication: return new SecurityAuthentication();
					case GlyphType.SecurityEnterCode: return new SecurityEnterCode();
					case GlyphType.SelectionFalse: return new SelectionFalse();
					case GlyphType.SelectionTrue: return new SelectionTrue();
					case GlyphType.SolutionIndicatorSmall: return new SolutionIndicatorSmall();
					case GlyphType.SolutionShowSmall: return new SolutionShowSmall();
					case GlyphType.SolutionUpdateSmall: return new SolutionUpdateSmall();
					case GlyphType.SpecialCloseDialog: return new SpecialCloseDialog();
					case GlyphType.SpecialEditSmall: return new SpecialEditSmall();
					case GlyphType.SpecialKeySmall: return new SpecialKeySmall();
					case GlyphType.TaskCancel: return new TaskCancel();
					case GlyphType.TaskExecute: return new TaskExecute();
					case GlyphType.TaskFailure: return new TaskFailure();
					case GlyphType.TaskResume: return new TaskResume();
					case GlyphType.TaskSuccess: return new TaskSuccess();
					case GlyphType.TaskSuspend: return new TaskSuspend();
					case GlyphType.ViewScreenshot: return new ViewScreenshot();
					case GlyphType.VisibilityFalse: return new VisibilityFalse();
					case GlyphType.VisibilityTrue: return new VisibilityTrue();
					case GlyphType.WorkspaceAnalysis: return new WorkspaceAnalysis();
					case GlyphType.WorkspaceBasis: return new WorkspaceBasis();
					case GlyphType.WorkspaceGraticule: return new WorkspaceGraticule();
					case GlyphType.WorkspaceLocator: return new WorkspaceLocator();
					case GlyphType.WorkspacePivot: return new WorkspacePivot();
					case GlyphType.WorkspaceTapeline: return new WorkspaceTapeline();

					// Reached by any GlyphType value without a case above, including integers cast
					// to GlyphType that name no member. Such values show the None glyph rather
					// than throwing.
					default: return new None();
				};
			}

			/// <summary>
			/// Shared by OnInitialized and the Glyph change callback. It reads the control's
			/// current Glyph, so it must run after the new value is in place. The callback
			/// guarantees this, because WPF invokes it after the effective value has changed. Each
			/// call discards the previous content object and installs a new one.
			/// </summary>
			private static void CreateContent(ViewboxGlyph viewbox)
			{
				// Always returns a non-null glyph thanks to the default branch in CreateGlyph, so
				// the tint setup below needs no null check.
				var glyph = CreateGlyph(viewbox.Glyph);

				// The bindings set further down target this same property. SetBinding replaces
				// this local value, so the tint the glyph ends up showing comes from the control's
				// PrimaryTint.
				glyph.PrimaryTint = new SolidColorBrush(Colors.Yellow);

				// The path is built from the DependencyProperty object rather than a string name,
				// so it always resolves against this exact property of the source. The Source is
				// the control instance itself, not its DataContext. The binding therefore works
				// whatever data context the glyph inherits.
				var primaryTintBinding = new System.Windows.Data.Binding()
				{
					Path = new PropertyPath(PrimaryTintProperty),
					Source = viewbox
				};

				// Built the same way as the primary binding. Source again points at the control,
				// so the tint follows the control even after the glyph is placed as its content.
				var secondaryTintBinding = new System.Windows.Data.Binding()
				{
					Path = new PropertyPath(SecondaryTintProperty),
					Source = viewbox
				};

				// From here on, setting PrimaryTint on the control, or having it inherited,
				// updates this glyph without rebuilding it. The bindings are made before the glyph
				// is set as Content, so the glyph enters the visual tree already tinted.
				glyph.SetBinding(GlyphBase.PrimaryTintProperty, primaryTintBinding);
				// Second binding for the secondary tint, targeting GlyphBase.SecondaryTintProperty
				// with the same control as its source.
				glyph.SetBinding(GlyphBase.SecondaryTintProperty, secondaryTintBinding);

				// Assigning Content replaces whatever glyph was shown before, and the old instance
				// leaves the element tree. The old glyph's bindings still name the control as
				// source, but the replaced object is no longer displayed.
				viewbox.Content = glyph;
			}

			/// <summary>
			/// Registered as the changed callback of GlyphProperty. WPF calls it after the new
			/// value is stored, so CreateContent reads the updated Glyph. It also fires when a new
			/// value reaches this control through property inheritance, not only when Glyph is set
			/// directly.
			/// </summary>
			private static void OnGlyphPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
			{
				// The callback is static and receives the element as a plain DependencyObject.
				// This pattern match both casts it and ignores any sender that is not a
				// ViewboxGlyph, including subclasses' unrelated instances.
				if (sender is ViewboxGlyph viewbox)
				{
					// Rebuilds content for the new glyph type. The control's current PrimaryTint
					// and SecondaryTint carry over to the new glyph through fresh bindings.
					CreateContent(viewbox);
				}
			}
		}
	}
}
