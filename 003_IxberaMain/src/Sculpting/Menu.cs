/*
 * Abstract base for menus; each holds a project and that project's workspace, and gets a fresh
 * PRNG id.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Sculpting {
  public abstract class Menu : Entity {
    public Project Project { get; }
    public ProjectWorkspace Workspace { get; }

    public Menu(Project project) : base(UniqueId.CreateFromPRNG()) {
      Project = project;
      Workspace = project.Workspace;
    }
  }
}
