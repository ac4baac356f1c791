/*
 * Turns mouse input on a tile into the visual states Base, Hover and Push, and runs the tile's
 * Interact action on release. It does this only while the data context is a MaterialItemTile.
 * Leaving the tile also removes its context menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixbera.Main.Analysis;

namespace Ixbera.View.Forms
{
    public class InteractiveTileMaterialItem : Control
	{
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			// The state names must match the VisualStateGroups in the control's template, or
			// GoToState has no effect.
			if (this.DataContext is MaterialItemTile)
			{
				VisualStateManager.GoToState(this, "Hover", true);
			}
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			if (this.DataContext is MaterialItemTile)
			{
				VisualStateManager.GoToState(this, "Base", true);
			}

			// Kontextmenü beim Verlassen entfernen
			this.ContextMenu = null;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);

			if (this.DataContext is MaterialItemTile)
			{
				VisualStateManager.GoToState(this, "Push", true);
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);

			// Releasing the button away from the tile goes back to Base without calling Interact,
			// so dragging off the tile cancels the action.
			if (this.DataContext is MaterialItemTile item)
			{
				// Button wird nur ausgeführt, wenn die Maus bei Loslassen noch über dem Button ist
				if (IsMouseOver)
				{
					// Goes back to Hover rather than Base because the pointer is still over the
					// tile.
					VisualStateManager.GoToState(this, "Hover", true);
					// Input ausführen
					item.Interact();
				}
				else
				{
					VisualStateManager.GoToState(this, "Base", true);
				}
			}
		}

		/// <summary>
		/// Points the default style key at this type so that its own style and template are used.
		/// </summary>
		static InteractiveTileMaterialItem()
		{
			DefaultStyleKeyProperty
				.OverrideMetadata(
					typeof(InteractiveTileMaterialItem),
					new FrameworkPropertyMetadata(typeof(InteractiveTileMaterialItem)));
		}
	}
}
