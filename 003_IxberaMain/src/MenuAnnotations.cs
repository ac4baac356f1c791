/*
 * Provides the annotations menu: a toggle that opens it as a dialog, and commands that add, copy,
 * delete, mark and show or hide the annotations stored in the project's data. Each command works
 * directly on Project.Data.Annotations. Duplicate and Remove act only on annotations whose gizmo
 * is selected; Clear, MarkAll, MarkNone, ShowAll and ShowNone act on all of them.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main
{
    /// <summary>
    /// Holds no state beyond the project reference, so each command re-reads the annotation
    /// collection when it runs.
    /// </summary>
    public class MenuAnnotations : PresentableEntity, IMenuContext
    {
        public string Caption => "Annotations";

        public string Description => "Management panel for 3D view annotations.";

        public Project Project { get; }

        public MenuAnnotations(Project project)
            : base(UniqueId.CreateFromPRNG())
        {
            Project = project;

            // Opening the menu hands this object to the user interface as the dialog's context.
            AddFeature(MenuToggle = new CommandToggle
            {
                Action = () => Application.Instance.UserInterface.ShowMenuDialog(this),
                Caption = this.Caption, Description = this.Description,
                Glyph = GlyphType.MenuAnnotations
            });

            AddFeature(AddCommand = new Command
            {
                Caption = Format.Caption("Add"), Description = "Creates a new annonation at the current locator position.",
                Glyph = GlyphType.ItemAdd,
                Action = Add
            });
            AddFeature(DuplicateCommand = new Command
            {
                Caption = Format.Caption("Duplicate"), Description = "Duplicates the currently marked annotations.",
                Glyph = GlyphType.ItemDuplicate,
                Action = Duplicate
            });
            AddFeature(RemoveCommand = new Command
            {
                Caption = Format.Caption("Remove"), Description = "Removes the currently marked annotations.",
                Glyph = GlyphType.ItemRemove,
                Action = Remove
            });
            AddFeature(ClearCommand = new Command
            {
                Caption = Format.Caption("Clear"), Description = "Removes all annoations from the project.",
                Glyph = GlyphType.ItemClear,
                Action = Clear
            });
            AddFeature(MarkAllCommand = new Command
            {
                Caption = Format.Caption("MarkAll"), Description = "Marks all annotations in the project.",
                Glyph = GlyphType.ItemMarkAll,
                Action = MarkAll
            });
            AddFeature(MarkNoneCommand = new Command
            {
                Caption = Format.Caption("MarkNone"), Description = "Unmarks all annotations in the project.",
                Glyph = GlyphType.ItemMarkNone,
                Action = MarkNone
            });
            AddFeature(ShowAllCommand = new Command
            {
                Caption = Format.Caption("ShowAll"), Description = "Makes all annotations visible.",
                Glyph = GlyphType.ItemShowAll,
                Action = ShowAll
            });
            AddFeature(ShowNoneCommand = new Command
            {
                Caption = Format.Caption("ShowNone"), Description = "Makes all annotations invisible.",
                Glyph = GlyphType.ItemShowNone,
                Action = ShowNone
            });
        }

        public ICommandToggle MenuToggle { get; }

        /// <summary>
        /// Creates the annotation in the project data and places it at the workspace locator's
        /// current position.
        /// </summary>
        public void Add()
        {
            var annotation = Annotation.Create(Project.Data, Project.Workspace);
            annotation.Position = Project.Workspace.Locator.Position;
        }

        public ICommand AddCommand { get; }

        /// <summary>
        /// Selected annotations are gathered first, so the copy loop creates annotations without
        /// enumerating the collection at the same time. Selection then moves from each source to
        /// its copy, so a second Duplicate copies the copies.
        /// </summary>
        public void Duplicate()
        {
            var annotations = new System.Collections.Generic.List<Annotation>();
            foreach (IEntity item in Project.Data.Annotations)
            {
                var source = item as Annotation;
                if ((source != null) && source.Gizmo.Selected)
                {
                    annotations.Add(source);
                }
            }
            foreach (var source in annotations)
            {
                var destination = Annotation.Create(Project.Data, Project.Workspace);
                Annotation.Copy(source, destination);
                destination.Gizmo.Selected = true;
                source.Gizmo.Selected = false;
            }
        }

        public ICommand DuplicateCommand { get; }

        /// <summary>
        /// Removal happens in a second loop so the collection is not changed while it is being
        /// enumerated; each removed annotation is also destroyed.
        /// </summary>
        public void Remove()
        {
            var annotations = new System.Collections.Generic.List<Annotation>();
            foreach (IEntity item in Project.Data.Annotations)
            {
                var annotation = item as Annotation;
                if ((annotation != null) && annotation.Gizmo.Selected)
                {
                    annotations.Add(annotation);
                }
            }
            foreach (var annotation in annotations)
            {
                Project.Data.Annotations.Remove(annotation);
                annotation.Destroy();
            }
        }

        public ICommand RemoveCommand { get; }

        /// <summary>
        /// Same two-pass removal as Remove, but applied to every item that is an Annotation,
        /// whether selected or not.
        /// </summary>
        public void Clear()
        {
            var annotations = new System.Collections.Generic.List<Annotation>();
            foreach (IEntity item in Project.Data.Annotations)
            {
                var annotation = item as Annotation;
                if (annotation != null)
                {
                    annotations.Add(annotation);
                }
            }
            foreach (var annotation in annotations)
            {
                Project.Data.Annotations.Remove(annotation);
                annotation.Destroy();
            }
        }

        public ICommand ClearCommand { get; }

        /// <summary>
        /// Sets Marked on each annotation, while Duplicate and Remove read Gizmo.Selected instead.
        /// </summary>
        public void MarkAll()
        {
            foreach (Annotation annotation in Project.Data.Annotations)
            {
                annotation.Marked = true;
            }
        }

        public ICommand MarkAllCommand { get; }

        public void MarkNone()
        {
            foreach (Annotation annotation in Project.Data.Annotations)
            {
                annotation.Marked = false;
            }
        }

        public ICommand MarkNoneCommand { get; }

        /// <summary>
        /// Changes only each annotation's Visible flag; nothing is removed.
        /// </summary>
        public void ShowAll()
        {
            foreach (Annotation annotation in Project.Data.Annotations)
            {
                annotation.Visible = true;
            }
        }

        public ICommand ShowAllCommand { get; }

        public void ShowNone()
        {
            foreach (Annotation annotation in Project.Data.Annotations)
            {
                annotation.Visible = false;
            }
        }

        public ICommand ShowNoneCommand { get; }

        /// <summary>
        /// Opening and closing the menu trigger no work, because the commands act on the current
        /// annotations each time they run.
        /// </summary>
        public void OnShowMenu()
        {
        }

        public void OnHideMenu()
        {
        }
    }
}
