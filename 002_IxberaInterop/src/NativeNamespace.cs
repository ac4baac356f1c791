/*
 * Collects native symbol prefixes grouped by library: common, analysis, engine and geometry. Each
 * value joins name parts with underscores, the same shape the entry point prefixes use. For
 * example, AnalysisAlgorithm plus an underscore plus Scanline_ gives
 * Ixbera_Analysis_Algorithm_Scanline_, the NativeType value in Scanline. The values are const, so
 * they can appear in attribute arguments.
 */
namespace Ixbera.Interop
{
    public static class NativeNamespace
    {
        public const string CommonAlgorithm = "Ixbera_Common_Algorithm";
        public const string CommonAsync = "Ixbera_Common_Async";
        public const string CommonBinding = "Ixbera_Common_Binding";
        public const string CommonData = "Ixbera_Common_Data";
        public const string CommonProtection = "Ixbera_Common_Protection";
        public const string CommonThreading = "Ixbera_Common_Threading";

        public const string AnalysisAlgorithm = "Ixbera_Analysis_Algorithm";
        public const string AnalysisData = "Ixbera_Analysis_Data";

        public const string Engine = "Ixbera_Engine";

        public const string GeometryCascade = "Ixbera_Geometry_Cascade";
        public const string GeometryDesign = "Ixbera_Geometry_Design";
        public const string GeometryModeling = "Ixbera_Geometry_Modeling";
        public const string GeometryModelingOperations = "Ixbera_Geometry_Modeling_Operations";
        public const string GeometryModelingPrimitives = "Ixbera_Geometry_Modeling_Primitives";
        public const string GeometryProcessing = "Ixbera_Geometry_Processing";
        public const string GeometrySculpting = "Ixbera_Geometry_Sculpting";
    }
}
