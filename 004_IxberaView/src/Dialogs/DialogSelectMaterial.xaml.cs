/*
 * Hosts a tree-based material picker inside a dialog, with the same fade-in and fade-out as the
 * other dialog panels: Show and Hide begin storyboards on MainGrid's opacity, and their Completed
 * handlers raise Shown and Hidden. The DataContext serves as both the Dialog and the material
 * selection model. Each tree selection change either stores the chosen material as the model's
 * one-item selection and enables the OK command, or disables OK when the selected node is not a
 * material.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Ixbera.Base.Binding;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;

namespace Ixbera.View.Dialogs
{
	public partial class DialogSelectMaterial : UserControl, IDialogControl
	{
		#region Events

		private EventHandler _opened;

		private EventHandler _closed;

		public event EventHandler Shown
		{
			add { _opened += value; }
			remove { _opened -= value; }
		}

		public event EventHandler Hidden
		{
			add { _closed += value; }
			remove { _closed -= value; }
		}

		#endregion

		#region Properties

		public Dialog Dialog
		{
			get => DataContext as Dialog;
			set => DataContext = value;
		}

		/// <summary>
		/// Null unless the DataContext is this model type; the selection handler then does nothing,
		/// leaving OkCommand as it was.
		/// </summary>
		public Ixbera.Main.Binding.DialogSelectMaterial Model => DataContext as Ixbera.Main.Binding.DialogSelectMaterial;

		#endregion

		#region Animations

		private Storyboard ShowAnimation
		{
			get;
			set;
		}

		private Storyboard HideAnimation
		{
			get; 
			set;
		}

		#endregion

		public void Show()
		{
			ShowAnimation.Begin();
		}

		public void Hide()
		{
			HideAnimation.Begin();
		}

		private void RaiseShowAnimationCompletedEvent()
		{
			_opened?.Invoke(this, new EventArgs());
		}

		private void RaiseHideAnimationCompletedEvent()
		{
			_closed?.Invoke(this, new EventArgs());
		}
        
        #region Event handlers

        private void CreateAnimations()
        {
	        PropertyPath opacityProperty = new PropertyPath("Opacity");

	        var fadeIn = new DoubleAnimation
	        {
		        From = 0.0,
		        To = 1.0,
		        Duration = new Duration(System.TimeSpan.FromSeconds(0.25)),
		        BeginTime = System.TimeSpan.FromSeconds(0.25)
	        };

	        Storyboard.SetTarget(fadeIn, MainGrid);
	        Storyboard.SetTargetProperty(fadeIn, opacityProperty);

	        ShowAnimation = new Storyboard();
	        ShowAnimation.Children.Add(fadeIn);
	        ShowAnimation.Completed += HandleShowAnimationCompleted;

	        var fadeOut = new DoubleAnimation
	        {
		        From = 1.0,
		        To = 0.0,
		        Duration = new Duration(System.TimeSpan.FromSeconds(0.25))
	        };

	        Storyboard.SetTarget(fadeOut, MainGrid);
	        Storyboard.SetTargetProperty(fadeOut, opacityProperty);

	        HideAnimation = new Storyboard();
	        HideAnimation.Children.Add(fadeOut);
	        HideAnimation.Completed += HandleHideAnimationCompleted;
        }

        private void HandleSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
	        if (Model != null)
	        {
		        // SelectedItem is null when nothing is selected, which falls to the else branch
		        // just like a node that is not an IMaterial.
		        if (TreeAssortment.SelectedItem is IMaterial item)
		        {
			        Model.Selection = new List<IEntity> {item};
			        Model.OkCommand.Enabled = true;
                }
                else
                {
	                // Selection keeps whatever material was stored last; only the OK command's
	                // Enabled flag changes here.
	                Model.OkCommand.Enabled = false;
                }
	        }
        }

        private void HandleShowAnimationCompleted(object sender, EventArgs e)
        {
	        RaiseShowAnimationCompletedEvent();
        }

        private void HandleHideAnimationCompleted(object sender, EventArgs e)
        {
	        RaiseHideAnimationCompletedEvent();
        }
        #endregion

        public DialogSelectMaterial()
		{
			_opened = null;
			_closed = null;

			// MainGrid is assigned by InitializeComponent, so CreateAnimations has to follow it.
			InitializeComponent();

			CreateAnimations();
		}
	}
}
