using System.Windows;
using System.Windows.Controls;

using Ixbera.Main.Plotting;
using Ixbera.Base.Math;

namespace Ixbera.View.Controls
{
	/// <summary>
	/// Represents the visual control of a spline editor.
	/// </summary>
	public partial class SplineEditor : UserControl
	{


		#region Attributes

		
		/// <summary>
		/// the corresponding instance of <see cref="Ixbera.Main.Plotting.SplineEditor"/>.
		/// </summary>
		public Ixbera.Main.Plotting.SplineEditor Model
		{
			get
			{
				// Returns null when the DataContext is not a Main.Plotting.SplineEditor, so
				// callers must check.
				return this.DataContext as Main.Plotting.SplineEditor;
			}
		}


		#endregion

		
		#region Initalization


		/// <summary>
		/// Initializes a new instance of the <see cref="SplineEditor"/> class.
		/// </summary>
		public SplineEditor()
		{
			this.InitializeComponent();
		}


		#endregion

		
	}
}
