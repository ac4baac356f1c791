using Ixbera.Main.Data;
using Ixbera.Main.Design;

namespace Ixbera.Main
{
    /// <summary>
    /// Contract of transformable instance.
    /// </summary>
    public interface ITransformable
    {
        /// <summary>
        /// Gets or sets the visibility of the object.
        /// </summary>
        bool Visible
        { get; set; }

        /// <summary>
        /// Gets the mesh instance that represents the mesh.
        /// </summary>
        IRenderMesh Mesh
        { get; }

        /// <summary>
        /// Gets the mesh transformation assigned the this stage.
        /// </summary>
        WorkspaceTransform Transform
        { get; }

        /// <summary>
        /// Gets the stage element.
        /// </summary>
        LayoutElement Element
        { get; }

        /// <summary>
        /// Gets or sets the shadow copy associated to the element.
        /// </summary>
        GizmoShadowCopy Shadow
        { get; set; }
    }
}
