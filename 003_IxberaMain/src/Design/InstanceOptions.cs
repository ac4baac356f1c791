/*
 * A menu of seven commands, each turning the selected origins in the project layout into instances
 * of one concrete Instance type. Each command starts a coroutine running CreateInstanceRoutine for
 * its type. The routine collects the selected origins, asks the user for a model when any of them
 * has no instance, and otherwise reuses each origin's current model. CreateInstance maps the type
 * to its factory and assigns a default domain by name, and gizmo states are refreshed afterwards.
 */
using System;
using System.Collections;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Design.Instances;

namespace Ixbera.Main.Design
{
  /// <summary>
  /// Provides options for creating instances.
  /// </summary>
  public sealed class InstanceOptions: CommandMenu
  {
    /// <summary>
    /// Supplies the layout, workspace, project data and model list for every command.
    /// </summary>
    public Project Project { get; }

    #region Commands

    public ICommand CreateCastPartCommand { get; }

    public ICommand CreateChillInsertCommand { get; }

    public ICommand CreateFeederSleeveCommand { get; }

    public ICommand CreateFeederVolumeCommand { get; }

    public ICommand CreateGatingSystemCommand { get; }

    public ICommand CreateMoldSectionCommand { get; }

    public ICommand CreateSandCoreCommand { get; }

    public void CreateCastPart()
    {
      // Each Create method runs the generic routine as a coroutine, all under the same name.
      Coroutine.Run(CreateInstanceRoutine<CastPart>, nameof(CreateInstanceRoutine));
    }

    public void CreateChillInsert()
    {
      Coroutine.Run(CreateInstanceRoutine<ChillInsert>, nameof(CreateInstanceRoutine));
    }

    public void CreateFeederSleeve()
    {
      Coroutine.Run(CreateInstanceRoutine<FeederSleeve>, nameof(CreateInstanceRoutine));
    }

    public void CreateFeederVolume()
    {
      Coroutine.Run(CreateInstanceRoutine<FeederVolume>, nameof(CreateInstanceRoutine));
    }

    public void CreateGatingSystem()
    {
      Coroutine.Run(CreateInstanceRoutine<GatingSystem>, nameof(CreateInstanceRoutine));
    }

    public void CreateMoldSection()
    {
      Coroutine.Run(CreateInstanceRoutine<MoldSection>, nameof(CreateInstanceRoutine));
    }

    public void CreateSandCore()
    {
      Coroutine.Run(CreateInstanceRoutine<SandCore>, nameof(CreateInstanceRoutine));
    }

    public void OnShowToolBar()
    {
    }


    public void OnHideToolBar()
    {
    }

    #endregion Commands

    /// <summary>
    /// Picks the factory by exact comparison of the type argument. Default domains are Casting for
    /// cast parts, feeder volumes and gating systems, and Chill, Sleeve, Mold and Core for the
    /// others. Any other Instance type creates nothing and returns null.
    /// </summary>
    Instance CreateInstance<InstanceType>(ProjectWorkspace workspace, ProjectData project, Origin origin, IModelData model) where InstanceType : Instance
    {
      if (typeof(InstanceType) == typeof(CastPart))
      {
        var result = CastPart.Create(workspace, project, origin, model);
        project.AssignDefaultDomain(result, "Casting");
        return result;
      }
      if (typeof(InstanceType) == typeof(ChillInsert))
      {
        var result = ChillInsert.Create(workspace, project, origin, model);
        project.AssignDefaultDomain(result, "Chill");
        return result;
      }
      if (typeof(InstanceType) == typeof(FeederSleeve))
      {
        var result = FeederSleeve.Create(workspace, project, origin, model);
        project.AssignDefaultDomain(result, "Sleeve");
        return result;
      }
      if (typeof(InstanceType) == typeof(FeederVolume))
      {
        var result = FeederVolume.Create(workspace, project, origin, model);
        project.AssignDefaultDomain(result, "Casting");
        return result;
      }
      if (typeof(InstanceType) == typeof(GatingSystem))
      {
        var result = GatingSystem.Create(workspace, project, origin, model);
        project.AssignDefaultDomain(result, "Casting");
        return result;
      }
      if (typeof(InstanceType) == typeof(MoldSection))
      {
        var result = MoldSection.Create(workspace, project, origin, model);
        project.AssignDefaultDomain(result, "Mold");
        return result;
      }
      if (typeof(InstanceType) == typeof(SandCore))
      {
        var result = SandCore.Create(workspace, project, origin, model);
        project.AssignDefaultDomain(result, "Core");
        return result;
      }
      return null;
    }

    public IEnumerator CreateInstanceRoutine<InstanceType>(ICoroutineExecution execution) where InstanceType : Instance
    {
      // Takes a snapshot of the origins whose gizmo is selected anywhere in the layout subtree,
      // before any instance is destroyed.
      var origins = Project.Data.LayoutRoot.Subtree.OfType<Origin>().Where(origin => origin.Gizmo.Selected).ToList();
      // If even one selected origin is empty, one chosen model is used for all of them and
      // existing instances are replaced too; with no selection Any is false and the else branch
      // runs over an empty list.
      if (origins.Any(origin => origin.Instance == null))
      {
        // Offers the data of every model in the project.
        var models = Project.Data.Models.Cast<Model>().Select(m => m.Data);
        var dialog = new DialogSelectEntity(models, false);
        yield return dialog.Begin(null);
        // A null Canceled counts as canceled; on cancel or empty selection nothing is created, but
        // gizmo states are still refreshed.
        if (!dialog.Canceled.GetValueOrDefault(true) && dialog.Selection != null && dialog.Selection.Count() > 0)
        {
          // Only the first selected item is used, and only if it is model data.
          if (dialog.Selection.First() is IModelData model)
          {
            // Process origins
            origins.ForEach(origin =>
            {
              origin.Instance?.Destroy();
              CreateInstance<InstanceType>(Project.Workspace, Project.Data, origin, model);
            });
          }
        }
      }
      else
      {
        // Process origins
        origins.ForEach(origin =>
        {
          // Every origin has an instance here, so its data is read before Destroy and handed to
          // the new instance; running CreateCastPart on an origin holding a SandCore of model M
          // replaces it with a CastPart of M in domain Casting.
          var model = origin.Instance.Data;
          origin.Instance?.Destroy();
          CreateInstance<InstanceType>(Project.Workspace, Project.Data, origin, model);
        });
      }
      // Runs on every path, including cancel, so the gizmos match the new instances.
      Project.UpdateGizmoStates();
    }

    public InstanceOptions(Project project)
    {
      Caption = "Instances";
      Project = project ?? throw new ArgumentNullException(nameof(project));

      // Returns the registered command so each property is set in one expression; base. reaches
      // the menu's own AddCommand, which this local function's name hides.
      ICommand AddCommand(Command command)
      {
        base.AddCommand(command);
        return command;
      }

      // Each command's action is the matching Create method, which acts on all selected origins.
      CreateCastPartCommand = AddCommand(new Command
      {
        Caption = Format.Caption("CastPart"),
        Description = "Creates a cast part instance for all selected origins.",
        Glyph = GlyphType.InstanceCastPart,
        Action = CreateCastPart
      });

      CreateChillInsertCommand = AddCommand(new Command
      {
        Caption = Format.Caption("ChillInsert"),
        Description = "Creates a chill insert instance for all selected origins.",
        Glyph = GlyphType.InstanceChillInsert,
        Action = CreateChillInsert
      });

      CreateFeederSleeveCommand = AddCommand(new Command
      {
        Caption = Format.Caption("FeederSleeve"),
        Description = "Creates a feeder sleeve instance for all selected origins.",
        Glyph = GlyphType.InstanceFeederSleeve,
        Action = CreateFeederSleeve
      });

      CreateFeederVolumeCommand = AddCommand(new Command
      {
        Caption = Format.Caption("FeederVolume"),
        Description = "Creates a feeder volume instance for all selected origins.",
        Glyph = GlyphType.InstanceFeederVolume,
        Action = CreateFeederVolume
      });

      CreateGatingSystemCommand = AddCommand(new Command
      {
        Caption = Format.Caption("GatingSystem"),
        Description = "Creates a gating system instance for all selected origins.",
        Glyph = GlyphType.InstanceGatingSystem,
        Action = CreateGatingSystem
      });

      CreateMoldSectionCommand = AddCommand(new Command
      {
        Caption = Format.Caption("MoldSection"),
        Description = "Creates a mold section instance for all selected origins.",
        Glyph = GlyphType.InstanceMoldSection,
        Action = CreateMoldSection
      });

      CreateSandCoreCommand = AddCommand(new Command
      {
        Caption = Format.Caption("SandCore"),
        Description = "Creates a sand core instance for all selected origins.",
        Glyph = GlyphType.InstanceSandCore,
        Action = CreateSandCore
      });
    }
  }
}
