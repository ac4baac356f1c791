/*
 * Export entry pairing model data with origin scale, position and rotation, kept beside the
 * model's own Scale, Translation and Rotation.
 */
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Cascade
{
    public interface IModelExporterItem : IEntity
    {
        IModelData Data
        {
            get; set;
        }

        Real3 ScaleOrigin
        {
            get; set;
        }

        Real3 PositionOrigin
        {
            get; set;
        }

        Quaternion RotationOrigin
        {
            get; set;
        }
    }
}
