/*
 * Base entity for project menus: it keeps the project and the project's workspace, read once at
 * construction, under a fresh random id.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main.Analysis
{
    public abstract class Menu : Entity
    {
        public Project Project { get; }
        public ProjectWorkspace Workspace { get; }

        public Menu(Project project) : base(UniqueId.CreateFromPRNG())
        {
            this.Project = project;
            // The project must not be null, because its Workspace is read here. A workspace
            // replaced later on the project is not seen by the menu.
            this.Workspace = project.Workspace;
        }
    }
}
