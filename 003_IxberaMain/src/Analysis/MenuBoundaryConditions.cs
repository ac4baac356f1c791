/*
 * Keeps the project's interface conditions in step with its domains. At construction, and whenever
 * the Domains collection reports changed items, it first drops conditions that name a domain no
 * longer in the project. It then creates a condition for every pair of distinct domains that has
 * none, in either order. The menu toggle opens this menu's dialog.
 */
using Ixbera.Base.Binding;
using System.Collections.Generic;

namespace Ixbera.Main.Analysis
{
    public sealed class MenuBoundaryConditions : Menu, IMenuContext
    {
        #region Properties
        public string Caption { get { return "Boundary Conditions"; } }

        public string Description { get { return "Listing of auto-generated boundary conditions."; } }
        #endregion

        #region Public Commands
        public ICommandToggle MenuToggle { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds the list of interface conditions.
        /// </summary>
        public void UpdateInterfaces()
        {
            // Removal runs first, so the following search only scans conditions whose two domains
            // still exist.
            this.RemoveInvalidInterfaces();
            this.CreateMissingInterfaces();
        }

        private void CreateMissingInterfaces()
        {
            // Ordered pairs are visited. With domains A and B, the visit to (A,B) creates a
            // condition, and (B,A) then finds it because FindInterfaceCondition accepts both
            // orders, provided the new condition is in InterfaceConditions by then.
            foreach (IDomain first in this.Project.Data.Domains)
            {
                foreach (IDomain second in this.Project.Data.Domains)
                {
                    // A domain is never paired with itself.
                    if (first == second) { continue; }
                    else if (this.FindInterfaceCondition(first, second) == null)
                    {
                        IInterfaceCondition interfaceCondition = Application.Instance.ComputationModule.CreateInterfaceCondition(this.Project.Data);
                        // The two domains are assigned after the condition is created from the
                        // project data.
                        interfaceCondition.FirstDomain = first;
                        interfaceCondition.SecondDomain = second;
                    }
                }
            }
        }

        private void RemoveInvalidInterfaces()
        {
            // Stale conditions are collected first and removed in one call after the loop, instead
            // of while InterfaceConditions is being enumerated.
            System.Collections.Generic.List<IInterfaceCondition> toRemove = new System.Collections.Generic.List<IInterfaceCondition>();
            foreach (IInterfaceCondition interfaceCondition in this.Project.Data.InterfaceConditions)
            {
                if (!this.Project.Data.Domains.Contains(interfaceCondition.FirstDomain) ||
                   !this.Project.Data.Domains.Contains(interfaceCondition.SecondDomain))
                {
                    toRemove.Add(interfaceCondition);
                }
            }
            this.Project.Data.InterfaceConditions.Remove(toRemove);
        }

        /// <summary>
        /// Returns the first condition linking the two domains in either order, or null if there is
        /// none.
        /// </summary>
        private IInterfaceCondition FindInterfaceCondition(IDomain firstDomain, IDomain secondDomain)
        {
            foreach (IInterfaceCondition interfaceCondition in this.Project.Data.InterfaceConditions)
            {
                if (interfaceCondition.FirstDomain == firstDomain &&
                    interfaceCondition.SecondDomain == secondDomain)
                {
                    return interfaceCondition;
                }
                else if (interfaceCondition.FirstDomain == secondDomain &&
                    interfaceCondition.SecondDomain == firstDomain)
                {
                    return interfaceCondition;
                }
            }
            return null;
        }
        #endregion

        #region Interface IMenuContext
        #region Key Events
        public void OnShowMenu() { }

        public void OnHideMenu() { }
        #endregion
        #endregion

        #region Event Handlers
        /// <summary>
        /// Any change to the domain list triggers the full remove-then-create pass.
        /// </summary>
        private void HandleDomainsChanged(object sender, System.EventArgs e)
        {
            this.UpdateInterfaces();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// The toggle opens this menu in a dialog.
        /// </summary>
        public MenuBoundaryConditions(Project project) : base(project)
        {
            // Create menu toggle.
            this.AddFeature(this.MenuToggle = new CommandToggle()
            {
                Caption = this.Caption,
                Description = this.Description,
                Glyph = GlyphType.None,
                Action = () => { Application.Instance.UserInterface.ShowMenuDialog(this); },
                Requirements = 16,
            });

            // The constructor subscribes before the first update and then reconciles the current
            // domains at once.
            this.Project.Data.Domains.ItemsChanged += this.HandleDomainsChanged;
            this.UpdateInterfaces();
        }
        #endregion
    }
}
