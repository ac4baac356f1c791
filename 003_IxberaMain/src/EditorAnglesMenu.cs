/*
 * Builds a command menu of four commands that manage the project's list of saved camera angles.
 * The commands capture the current camera's angle under a numbered name, move the current camera
 * toward the selected angle, remove the selected angle, or empty the list. Each action reads the
 * project's view dialog when it runs, so the camera and angle that are current at that moment
 * decide the effect. With none current, Create, Apply and Remove do nothing.
 */
using System;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    public sealed class EditorAnglesMenu : CommandMenu
    {
        #region Properties

        public Project Project { get; }

        #endregion

        #region Commands

        public ICommand CreateCommand { get; }
        public ICommand ApplyCommand { get; }
        public ICommand RemoveCommand { get; }
        public ICommand ClearCommand { get; }

        /// <summary>
        /// The name is the localized caption plus the project's running counter, which is
        /// incremented first: with a count of 2 the name ends in 3. Remove and Clear never lower
        /// the counter, so numbers already handed out are not reused.
        /// </summary>
        public void Create(CameraAngle angle)
        {
            angle.Name = string.Format("{0} {1}", Format.Caption("CameraAngle"), ++Project.Data.CameraAngleCount);
            angle.Description = angle.Name;
            Project.Data.CameraAngles.Add(angle);
        }

        /// <summary>
        /// Takes the current camera's Angle, then names and stores it the same way as the overload.
        /// With no current camera nothing is added and the counter stays unchanged.
        /// </summary>
        public void Create()
        {
            if (Project.ViewDialog.CurrentCamera != null)
            {
                var angle = Project.ViewDialog.CurrentCamera.Angle;
                angle.Name = string.Format("{0} {1}", Format.Caption("CameraAngle"), ++Project.Data.CameraAngleCount);
                angle.Description = angle.Name;
                Project.Data.CameraAngles.Add(angle);
            }
        }

        public void Apply()
        {
            // Both a camera and a selected angle are required; BeginAdjust receives the selected
            // angle for the current camera.
            if (Project.ViewDialog.CurrentCamera != null && Project.ViewDialog.CurrentAngle != null)
            {
                Project.ViewDialog.CurrentCamera.BeginAdjust(Project.ViewDialog.CurrentAngle);
            }
        }

        public void Remove()
        {
            if (Project.ViewDialog.CurrentAngle != null)
            {
                Project.Data.CameraAngles.Remove(Project.ViewDialog.CurrentAngle);
            }
        }

        public void Clear()
        {
            Project.Data.CameraAngles.Clear();
        }

        #endregion

        #region Object model

        /// <summary>
        /// Throws ArgumentNullException for a null project. Each command is created, kept in its
        /// public property and registered through AddCommand, in the order Create, Apply, Remove,
        /// Clear, with its Action bound to the matching method.
        /// </summary>
        public EditorAnglesMenu(Project project)
        {
            Project = project ?? throw new ArgumentNullException(nameof(project));

            var createCommand = new Command
            {
                Caption = Format.Caption("Create"),
                Glyph = GlyphType.ItemCreate,
                Action = this.Create
            };
            CreateCommand = createCommand;
            this.AddCommand(createCommand);

            var applyCommand = new Command
            {
                Caption = Format.Caption("Apply"),
                Glyph = GlyphType.ItemApply,
                Action = this.Apply
            };
            ApplyCommand = applyCommand;
            this.AddCommand(applyCommand);

            var removeCommand = new Command
            {
                Caption = Format.Caption("Remove"),
                Glyph = GlyphType.ItemRemove,
                Action = this.Remove
            };
            RemoveCommand = removeCommand;
            this.AddCommand(removeCommand);

            var clearCommand = new Command
            {
                Caption = Format.Caption("Clear"),
                Glyph = GlyphType.ItemClear,
                Action = this.Clear
            };
            ClearCommand = clearCommand;
            this.AddCommand(clearCommand);
        }

        #endregion
    }
}
