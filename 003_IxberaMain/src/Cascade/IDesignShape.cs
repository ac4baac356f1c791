/*
 * Shared design shape with an emptiness flag, volume, surface area, modulus and bounds, plus
 * two-way copying, clearing and transforms by position, rotation, scale, matrix or combined scale,
 * rotation and translation.
 */
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Analysis;

namespace Ixbera.Main.Cascade
{
    public interface IDesignShape : IEntity, ISharedObject
    {
        bool Empty { get; set; }

        double SolidVolume { get; }

        double SurfaceArea { get; }

        double Modulus { get; }

        AlignedBox Bounds { get; }

        void CopyFrom(IDesignShape source);

        void CopyTo(IDesignShape target);

        void Clear();

        void ApplyPosition(Real3 position);

        void ApplyRotation(Quaternion rotation);

        void ApplyScale(Real3 scale);

        void ApplyTransform(Real4x4 matrix);

        void ApplyTransform(Real3 scale, Quaternion rotation, Real3 translation);
    }
}
