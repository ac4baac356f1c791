/*
 * Shared model record holding a render mesh and a design shape, a scale, rotation, translation and
 * tint each paired with a property object, a modified flag, cloning and two-way copying, and
 * access to an analyzer, healer and simplifier.
 */
using Ixbera.Main.Cascade;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Cascade
{
    public interface IModelData : IEntity, ISharedObject
    {
        /// <summary>
        /// Mesh and Shape are get-only, so the model's geometry objects are reached here but never
        /// swapped through this interface.
        /// </summary>
        IRenderMesh Mesh
        {
            get;
        }

        IDesignShape Shape
        {
            get;
        }

        Real3 Scale
        {
            get; set;
        }

        IPropertyReal3 ScaleProperty
        {
            get;
        }

        Quaternion Rotation
        {
            get; set;
        }

        IPropertyQuaternion RotationProperty
        {
            get;
        }

        Real3 Translation
        {
            get; set;
        }

        IPropertyReal3 TranslationProperty
        {
            get;
        }

        Base.Color Tint
        {
            get; set;
        }

        IPropertyColor TintProperty
        {
            get;
        }

        bool Modified
        {
            get; set;
        }

        IPropertyLogical ModifiedProperty
        {
            get;
        }

        IModelData Clone();

        void CopyFrom(IModelData source);

        void CopyTo(IModelData target);

        IShapeAnalyzer Analyzer { get; }

        IShapeHealer Healer { get; }

        IShapeSimplifier Simplifier { get; }
    }
}
