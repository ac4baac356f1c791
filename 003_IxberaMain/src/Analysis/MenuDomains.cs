/*
 * Domain management menu for the project. Create asks the computation module for a new domain.
 * Remove and Clear first snapshot the domains they will remove, either the selected ones or all of
 * them. Each domain is then passed to a private helper that clears every reference to it before
 * taking it out of the project's Domains collection. Further commands open this menu and the
 * project's materials in a dialog.
 */
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Design;
using System.Collections.Generic;
using System.Linq;

namespace Ixbera.Main.Analysis
{
    public sealed class MenuDomains : Menu, IMenuContext
    {
        #region Properties
        public string Caption { get { return "Domains"; } }

        public string Description { get { return "Management panel for discretization domains."; } }
        #endregion

        #region Public Commands
        public ICommandToggle MenuToggle { get; }

        public ICommand CreateCommand { get; }

        public ICommand RemoveCommand { get; }

        public ICommand ClearCommand { get; }

        public ICommand MaterialDatabaseCommand { get; }
        #endregion

        #region Methods
        /// <summary>
        /// The computation module builds the new domain against the project data; nothing is stored
        /// here.
        /// </summary>
        public void Create()
        {
            Application.Instance.ComputationModule.CreateDomain(this.Project.Data);
        }

        public void Remove()
        {
            // The selected domains are copied into a list before any removal, because the helper
            // changes Domains while the list is walked.
            var candidates = new System.Collections.Generic.List<IDomain>();
            foreach (IDomain domain in this.Project.Data.Domains)
            {
                if (domain.Selected) candidates.Add(domain);
            }
            // With nothing selected, nothing changes.
            if (candidates.Count == 0) { return; }

            foreach (IDomain domain in candidates)
            {
                Remove(domain);
            }
        }

        public void Clear()
        {
            // The query makes a full copy of the domain list, for the same reason as in Remove.
            var candidates = new System.Collections.Generic.List<IDomain>(from IDomain domain in this.Project.Data.Domains select domain);
            if (candidates.Count == 0) { return; }
            foreach (IDomain domain in candidates)
            {
                Remove(domain);
            }
        }

        /// <summary>
        /// Subdomains that use the domain become unassigned (null), and the default casting or
        /// molding domain is reset to null if it matches. This happens before the domain is taken
        /// out of Domains, so these references are cleared before any listener on that collection
        /// can react. MenuBoundaryConditions is one such listener.
        /// </summary>
        private void Remove(IDomain domain)
        {
            foreach (Subdomain subdomain in this.Project.Data.Subdomains)
            {
                if (subdomain.Domain == domain) { subdomain.Domain = null; }
            }
            if (domain == this.Project.Data.DefaultCastingDomain) { this.Project.Data.DefaultCastingDomain = null; }
            if (domain == this.Project.Data.DefaultMoldingDomain) { this.Project.Data.DefaultMoldingDomain = null; }
            this.Project.Data.Domains.Remove(domain);
        }
        #endregion

        #region Interface IMenuContext
        #region Key Events
        public void OnShowMenu() { }

        public void OnHideMenu() { }
        #endregion
        #endregion

        #region Initialization
        /// <summary>
        /// The constructor registers the menu toggle and the Create, Remove and Clear commands as
        /// features. It also adds a command that opens the project's materials menu in a dialog.
        /// </summary>
        public MenuDomains(Project project) : base(project)
        {
            // Create menu toggle.
            this.AddFeature(this.MenuToggle = new CommandToggle()
            {
                Caption = this.Caption,
                Description = this.Description,
                Glyph = GlyphType.AnalysisDataDomain,
                Action = () => { Application.Instance.UserInterface.ShowMenuDialog(this);  },
            });

            // Create command for creating new domain.
            this.AddFeature(this.CreateCommand = new Command()
            {
                Caption = Format.Caption("Create"),
                Glyph = GlyphType.ItemCreate,
                Description = "Creates a new domain.",
                Action = this.Create,
            });

            // Create command for removing selected domain.
            this.AddFeature(this.RemoveCommand = new Command()
            {
                Caption = Format.Caption("Remove"),
                Glyph = GlyphType.ItemRemove,
                Description = "Removes the selected domains.",
                Action = this.Remove,
            });

            // Create command for clearing domains.
            this.AddFeature(this.ClearCommand = new Command()
            {
                Caption = Format.Caption("Clear"),
                Glyph = GlyphType.ItemClear,
                Description = "Clears the list of domains.",
                Action = this.Clear,
            });

            // Create command for opening the material database the domains' materials come from.
            this.AddFeature(this.MaterialDatabaseCommand = new Command()
            {
                Caption = Format.Caption("MaterialDatabase"),
                Glyph = GlyphType.FeatureMaterialDatabase,
                Description = "Opens the material database.",
                Action = () => { Application.Instance.UserInterface.ShowMenuDialog(this.Project.Materials); },
                Requirements = 32,
            });
        }
        #endregion
    }
}
