/*
 * Hosts an entity picker inside a dialog and fades it in and out. Show and Hide start storyboards
 * on MainGrid's opacity, and each storyboard's Completed handler raises Shown or Hidden, so
 * listeners hear of the change only after the fade ends. The DataContext serves as both the Dialog
 * and the selection model. It sets the list's selection mode, and each selection change copies the
 * chosen entities into the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Ixbera.Base.Binding;
using Ixbera.Main.Binding;

namespace Ixbera.View.Dialogs
{
	public partial class DialogSelectEntity : UserControl, IDialogControl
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
		/// Null whenever the DataContext is not this model type, in which case both handlers below
		/// leave the list and the model untouched.
		/// </summary>
		public Ixbera.Main.Binding.DialogSelectEntity Model => DataContext as Ixbera.Main.Binding.DialogSelectEntity;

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
			// Shown fires about 0.5 s later: the fade-in waits 0.25 s, during which the grid keeps
			// its current opacity, then runs from 0 to 1 over 0.25 s.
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

        private void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
	        if (Model != null)
	        {
		        // OfType drops selected items that are not IEntity, and the new list gives the
		        // model a separate collection instead of the control's SelectedItems; with nothing
		        // selected the model receives an empty list.
		        Model.Selection = new List<IEntity>(ListAssortment.SelectedItems.OfType<IEntity>());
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

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
	        if (Model != null)
	        {
		        // Applied only when the model is present; a DataContext of another type leaves the
		        // previous selection mode in place.
		        ListAssortment.SelectionMode = Model.MultiSelection ? SelectionMode.Extended : SelectionMode.Single;
            }
        }
        #endregion

        public DialogSelectEntity()
		{
			_opened = null;
			_closed = null;

			// InitializeComponent must come first because it assigns MainGrid, which
			// CreateAnimations targets; calling Show or Hide before CreateAnimations would find a
			// null storyboard.
			InitializeComponent();

			CreateAnimations();
			DataContextChanged += HandleDataContextChanged;
		}
	}
}
