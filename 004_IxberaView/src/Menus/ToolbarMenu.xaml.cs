/*
 * Declares a lookless control whose static constructor makes WPF look up its template in a style
 * keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;
using Ixbera.Base.Binding;
using Ixbera.View.Forms;

namespace Ixbera.View.Menus {
	public class ToolbarMenu : Control {

		static ToolbarMenu() {

			DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolbarMenu), new FrameworkPropertyMetadata(typeof(ToolbarMenu)));
		}

		public ToolbarMenu() {


		}
	}
}
