/*
 * Converts between a design shape and a render mesh in either direction through async tasks, with
 * flags for surface and wireframe extraction and size-based tesselation, deviation and sewing
 * tolerance settings, and three quality presets.
 */
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Cascade
{
    public interface IModelConverter : IEntity, ISharedObject
    {
        bool SurfaceExtraction
        {
            get; set;
        }

        bool WireframeExtraction
        {
            get; set;
        }

        bool SizeBasedTesselation
        {
            get; set;
        }

        double RelativeDeviation
        {
            get; set;
        }
        
        double LinearDeviation
        {
            get; set;
        }
        
        double AngularDeviation
        {
            get; set;
        }
        
        double SewingTolerance
        {
            get; set;
        }

        IDesignShape Shape
        {
            get; set;
        }
        
        IRenderMesh Mesh
        {
            get; set;
        }

        /// <summary>
        /// Which of Shape and Mesh is input and which is output follows from the call: ShapeToMesh
        /// or MeshToShape.
        /// </summary>
        ITask ShapeToMesh();
        
        ITask MeshToShape();

        void PresetLow();

        void PresetMedium();

        void PresetHigh();
    }
}
