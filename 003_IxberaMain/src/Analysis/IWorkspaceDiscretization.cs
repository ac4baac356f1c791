using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Check Initialized before reading any field, since the fields are filled in only once
    /// discretization has finished.
    /// </summary>
    public interface IWorkspaceDiscretization
    {
        /// <summary>
        /// True if all data has been initialized and is ready for use.
        /// </summary>
        bool Initialized
        {
            get;
        }

        /// <summary>
        /// Base layout of numeric grid, used to interpret voxel fields.
        /// </summary>
        /// <remarks>
        /// Field values are only stored in cells which are contained in the calculation domain.
        /// Empty cells are located outside the workpiece and molding material, entirely surrounded by the exterior.
        /// </remarks>
        RegularGridLayout BaseLayout
        {
            get;
        }

        /// <summary>
        /// Provides access to the flattened array of domain ids.
        /// </summary>
        /// <remarks>
        /// Values of zero are placed in cells outside the workpiece, i.e. in the exterior.
        /// </remarks>
        IDenseDataField<UniqueId> Domains
        {
            get;
        }

        /// <summary>
        /// Provides access to the flattened array of subdomain ids.
        /// </summary>
        /// <remarks>
        /// Values of zero are placed in cells outside the workpiece, i.e. in the exterior.
        /// </remarks>
        IDenseDataField<UniqueId> Subdomains
        {
            get;
        }

        /// <summary>
        /// Provides access to the field of indices vectors.
        /// </summary>
        IDenseVectorField<Integer3> Indices
        {
            get;
        }

        /// <summary>
        /// Provides access to the field of displacement vectors.
        /// </summary>
        IDenseVectorField<Real3> Displacement
        {
            get;
        }

        /// <summary>
        /// Provides access to the field of workpiece proximity values.
        /// </summary>
        IDenseScalarField<double> Proximity
        {
            get;
        }

        /// <summary>
        /// Provides access to the field of workpiece thickness values.
        /// </summary>
        IDenseScalarField<double> Thickness
        {
            get;
        }

        /// <summary>
        /// Provides access to the field of undercut values.
        /// </summary>
        IDenseScalarField<double> Undercuts
        {
            get;
        }

        /// <summary>
        /// Provides access to the field of modulus values.
        /// </summary>
        IDenseScalarField<double> DiffusiveModulus
        {
            get;
        }

        /// <summary>
        /// Provides double scalar temporary storage.
        /// </summary>
        IDenseScalarField<double> TempScalars
        {
            get;
        }

        /// <summary>
        /// Provides access to the composite surface mesh.
        /// </summary>
        /// <remarks>
        /// This should be used for basic rendering operations only.
        /// </remarks>
        IRenderMesh SurfaceMesh
        {
            get;
        }
    }
}
