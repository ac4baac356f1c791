using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Sculpting
{
    /// <summary>
    /// An interface that provides methods that model sculpting processes. All methods are accessible through different brush types.
    /// </summary>
    public interface ISculptingToolbox
    {
        /// <summary>
        /// The inflate process calculates the inflation of a data field.
        /// </summary>
        /// <param name="worldPosition">The position of the brush in world space.</param>
        /// <param name="worldNormal">The normal of the brushes position in world space.</param>
        /// <param name="brushRadius">The current brush radius.</param>
        /// <param name="brushStrength">The strength of the brush.</param>
        /// <param name="brushId">The id of the brush that is executed.</param>
        void Inflate(Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId);
        /// <summary>
        /// The deflate process calculates the deflation of a data field.
        /// </summary>
        /// <param name="worldPosition">The position of the brush in world space.</param>
        /// <param name="worldNormal">The normal of the brushes position in world space.</param>
        /// <param name="brushRadius">The current brush radius.</param>
        /// <param name="brushStrength">The strength of the brush.</param>
        /// <param name="brushId">The id of the brush that is executed.</param>
        void Deflate(Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId);
        /// <summary>
        /// The Smoothen process smoothens the values of the data field.
        /// </summary>
        /// <param name="worldPosition">The position of the brush in world space.</param>
        /// <param name="worldNormal">The normal of the brushes position in world space.</param>
        /// <param name="brushRadius">The current brush radius.</param>
        /// <param name="brushStrength">The strength of the brush.</param>
        /// <param name="brushId">The id of the brush that is executed.</param>
        void Smoothen(Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId);
        /// <summary>
        /// The Flatten process flattens the values of the data field.
        /// </summary>
        /// <param name="planePosition">The position of the flatten plane.</param>
        /// <param name="planeNormal">The normal of the plane position.</param>
        /// <param name="worldPosition">The position of the brush in world space.</param>
        /// <param name="worldNormal">The normal of the brushes position in world space.</param>
        /// <param name="brushRadius">The current brush radius.</param>
        /// <param name="brushStrength">The strength of the brush.</param>
        /// <param name="brushId">The id of the brush that is executed.</param>
        void Flatten(Real3 planePosition, Real3 planeNormal, Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId);
        /// <summary>
        /// Swaps the field that should be modified by the given toolbox and brush.
        /// </summary>
        /// <param name="originalGeometry">The original geometry as a data field that holds information about sphere ids.</param>
        /// <param name="originalProximity">The original proximity as a scalarfield that holds information about the distance to the brushes center.</param>
        /// <param name="modifiedGeometry">The modified geometry as a data field that holds information about sphere ids.</param>
        /// <param name="modifiedProximity">The modified proximity as a scalarfield that holds information about the distance to the brushes center.</param>
        void SetFields(ISparseDataField<UniqueId> originalGeometry, ISparseScalarField<double> originalProximity,
            ISparseDataField<UniqueId> modifiedGeometry, ISparseScalarField<double> modifiedProximity);
    }
}
