/*
 * Hosts the login, start and editor pages in one WPF window, fading one in and the others out, and
 * gives each dialog pushed onto the application's dialog stack a matching view control over a
 * glass effect. Initialize must run first: it sets the data contexts and subscribes to dialog
 * stack and task queue events. Dialog stack events that arrive while the event queue is not
 * synchronous are handed to Events.Defer, and a background timer calls the queue every 0.1 seconds
 * once the window has loaded. The glass effect fades in with the first dialog and out when the
 * stack empties. Keyboard shortcuts toggle fullscreen, open the input listener's entity panel and
 * copy rendered dialogs to the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Threading;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Plotting;
using Ixbera.Main.Protection.Frontend;
using Ixbera.View.Pages;
using Ixbera.View.Dialogs;

namespace Ixbera.View
{
	public partial class PrimaryWindow : Window
	{
		public enum PageState
		{
			Active,
			Inactive,
		}

		/// <summary>
		/// Records which page was last requested; the editor-only forwarding methods below do
		/// nothing unless it is Editor.
		/// </summary>
		public enum WindowContent
		{
			Start,
			Editor,
			Login,
		}

		private bool _Fullscreen;

		public bool Fullscreen
		{
			get { return _Fullscreen; }
			set
			{
				// The backing field is set first, so the getter reports the new mode while the
				// window style changes.
				_Fullscreen = value;
				if (_Fullscreen)
				{
					WindowStyle = WindowStyle.None;
					// Passing through Normal before Maximized makes the window maximize again with
					// the borderless style, instead of keeping the bounds it had with a border.
					WindowState = WindowState.Normal;
					WindowState = WindowState.Maximized;
				}
				else
				{
					WindowStyle = WindowStyle.SingleBorderWindow;
					// Leaving fullscreen keeps the window maximized and only brings the border
					// back.
					WindowState = WindowState.Maximized;
				}
			}
		}

		public PrimaryWindow()
		{
			InitializeComponent();
			Title = AssemblyMetadata.Version.ToNumericString();

			Events = new EventQueue();
			Timer = new DispatcherTimer(DispatcherPriority.Background);
			Timer.Interval = TimeSpan.FromSeconds(0.1);
			// Each tick calls InvokeExperimental(true) on the queue; the Background priority keeps
			// ticks behind input and rendering work.
			Timer.Tick += (s, e) => Events.InvokeExperimental(true);

			Pages = new List<UserControl> { LoginPage, StartPage, EditorPage };
			ActivePage = LoginPage;
			CurrentContent = WindowContent.Login;

			// Only LoginPage starts visible, opaque and on top; the other pages start collapsed,
			// transparent and behind at z-index -1.
			foreach (UserControl page in Pages)
			{
				// Clearing DataContext stops pages from inheriting the window's context; each page
				// receives its own context later (StartPage in Initialize, EditorPage in
				// ShowEditorPage).
				page.DataContext = null;
				if (page != ActivePage)
				{
                    Panel.SetZIndex(page, -1);
                    page.Visibility = Visibility.Collapsed;
					page.Opacity = 0;
				}
				else
				{
                    Panel.SetZIndex(page, 1);
                    page.Visibility = Visibility.Visible;
                    page.Opacity = 1;
				}
			}

			// The timer runs only between Loaded and Unloaded.
			Loaded += HandleWindowLoaded;
			Unloaded += HandleWindowUnloaded;
			PreviewKeyDown += HandlePreviewKeyDown;

			DialogControls = new List<IDialogControl>();
			// The glass effect objects and their animations are built once here and reused for
			// every dialog.
			CreateGlassEffect();
		}

		private EventQueue Events { get; }

		private DispatcherTimer Timer { get; }

		/// <summary>
		/// Null until Initialize assigns the window's DataContext.
		/// </summary>
		private Main.Application Model => DataContext as Main.Application;

		private IntPtr WindowHandle { get; set; }

		private List<UserControl> Pages { get; }

		/// <summary>
		/// The Show*Page methods change CurrentContent but not this property; only ShowMenuPage
		/// updates it.
		/// </summary>
		private UserControl ActivePage { get; set; }

		private WindowContent CurrentContent { get; set; }

		public void Initialize(Main.Application application)
		{
			DataContext = application;
			StartPage.DataContext = application;
			// Reads the input listener from Application.Instance, not from the application
			// argument.
			InputDisplay.DataContext = Main.Application.Instance.UserInterface.InputListener;

			application.UserInterface.Dialogs.Pushed += HandleDialogStackPushed;
			application.UserInterface.Dialogs.Popped += HandleDialogStackPopped;

			Main.Application.Instance.Tasks.Executed += HandleTaskQueueExecuted;
		}

		/// <summary>
		/// The other two pages get a hide fade even if they are already collapsed; that fade runs
		/// from opacity 1 to 0 and collapses them again.
		/// </summary>
		public void ShowLoginPage()
		{
			BeginShowAnimation(LoginPage);
			BeginHideAnimation(EditorPage);
			BeginHideAnimation(StartPage);

			CurrentContent = WindowContent.Login;
		}

		public void ShowMainMenu()
		{
			BeginShowAnimation(StartPage);
			BeginHideAnimation(EditorPage);
			BeginHideAnimation(LoginPage);

			CurrentContent = WindowContent.Start;
		}

		/// <summary>
		/// Without a current project, the method opens a failure dialog and leaves the visible page
		/// and CurrentContent unchanged.
		/// </summary>
		public void ShowEditorPage()
		{
			Project project = Model.ProjectManager.CurrentData;
			if (project == null)
			{
				new DialogFailure("There is no current project to show in the editor.").Open();
				return;
			}

			// The project becomes the context before the fade starts, so the page shows its
			// bindings as it appears.
			EditorPage.DataContext = project;

			BeginShowAnimation(EditorPage);
			BeginHideAnimation(StartPage);
			BeginHideAnimation(LoginPage);

			CurrentContent = WindowContent.Editor;
		}

		/// <summary>
		/// This method and the five below forward to EditorPage only when the editor is the current
		/// content; otherwise the call is ignored.
		/// </summary>
		public void ShowQuickMenu(object context)
		{
			if (CurrentContent == WindowContent.Editor)
			{
				EditorPage.ShowQuickMenu(context);
			}
		}

		public void ShowMenuPanel(IMenuContext context)
		{
			if (CurrentContent == WindowContent.Editor)
			{
				EditorPage.ShowMenuPanel(context);
			}
		}

		public void ShowToolDialog(IToolBarMenu context, String title)
		{
			if (CurrentContent == WindowContent.Editor)
			{
				EditorPage.ShowToolPanel(context, title);
			}
		}

		public void ShowEntityDialog(IEntity entity)
		{
			if (CurrentContent == WindowContent.Editor)
			{
				EditorPage.ShowEntityPanel(entity);
			}
		}

		public void CloseEntityDialog()
		{
			if (CurrentContent == WindowContent.Editor)
			{
				// Hides the entity panel and also clears its entity stack.
				EditorPage.HideEntityPanel();
				EditorPage.ClearEntityStack();
			}
		}

		public void RestoreEntityDialog()
		{
			if (CurrentContent == WindowContent.Editor)
			{
				EditorPage.RestoreEntityPanel();
			}
		}

		public ITexture2d RenderCustomDialog()
		{
			// Pages holds the EditorPage instance, so OfType finds it; the result is null when the
			// editor shows no custom dialog.
			EditorPage editor = Pages.OfType<EditorPage>().FirstOrDefault();

			if (editor?.CurrentCustomDialog != null)
			{
				return ImageHelper.ToTexture(editor.CurrentCustomDialog);
			}
			return null;
		}

		public ITexture2d RenderEntityDialog()
		{
			EditorPage editor = Pages.OfType<EditorPage>().FirstOrDefault();

			if (editor?.CurrentEntityDialog != null)
			{
				return ImageHelper.ToTexture(editor.CurrentEntityDialog);
			}
			return null;
		}

		public ITexture2d RenderModalDialog()
		{
			// Null when no dialog is open or when the top dialog control is not a Control.
			System.Windows.Controls.Control control = CurrentDialogControl as System.Windows.Controls.Control;

			if (control != null)
			{
				return ImageHelper.ToTexture(control);
			}
			return null;
		}

		/// <summary>
		/// Holds one control for each dialog that has been pushed and not yet destroyed; the
		/// controls are found by comparing their Dialog with ==.
		/// </summary>
		private List<IDialogControl> DialogControls { get; set; }

		/// <summary>
		/// The control for the top of the dialog stack, or null when the stack is empty.
		/// </summary>
		private IDialogControl CurrentDialogControl { get; set; }

		/// <summary>
		/// Stores the target state and flips at once, before any fade ends; HandleGlassEffectHidden
		/// reads it so that a show started during a fade-out keeps the effects.
		/// </summary>
		private Boolean GlassEffectActive { get; set; }

		private GlassEffectFirstPass GlassEffectInner { get; set; }

		private GlassEffectSecondPass GlassEffectOuter { get; set; }

		private DoubleAnimation GlassEffectShowAnimation { get; set; }

		private DoubleAnimation GlassEffectHideAnimation { get; set; }

		public void CreateChildWindow()
		{

		}

		public void CloseDialogs()
		{
			EditorPage.CloseDialogs();
		}

        private void CreateGlassEffect()
        {
            GlassEffectInner = new GlassEffectFirstPass();
            GlassEffectOuter = new GlassEffectSecondPass();

            GlassEffectInner.Width = 1920.0;
            GlassEffectOuter.Height = 1080.0;

            // The outer pass is given a brightness of 0.3.
            GlassEffectOuter.SetValue(GlassEffectSecondPass.BrightnessProperty, 0.3);

            // No From value is set, so a show that interrupts a fade-out continues from the
            // current opacity.
            GlassEffectShowAnimation = new DoubleAnimation
            {
                To = 1.0,
                Duration = new Duration(TimeSpan.FromSeconds(0.25)),
            };

            // The fade-out waits 0.25 s, so the effects disappear 0.5 s after HideGlassEffect.
            GlassEffectHideAnimation = new DoubleAnimation
            {
                To = 0.0,
                Duration = new Duration(TimeSpan.FromSeconds(0.25)),
                BeginTime = TimeSpan.FromSeconds(0.25),
            };

            // Both passes share these timelines, so each Completed handler runs once for each
            // pass; the teardown in HandleGlassEffectHidden gives the same result if it runs
            // twice.
            GlassEffectShowAnimation.Completed += HandleGlassEffectShown;
            GlassEffectHideAnimation.Completed += HandleGlassEffectHidden;
        }

        private void ShowGlassEffect()
        {
            if (!GlassEffectActive)
            {
                GlassEffectActive = true;
                // The effects are attached and the dialog grid is shown and focused before the
                // fade starts, so keyboard input goes to the dialog layer at once.
                InnerEffectGrid.Effect = GlassEffectInner;
                OuterEffectGrid.Effect = GlassEffectOuter;
                ModalDialogGrid.Visibility = Visibility.Visible;
                ModalDialogGrid.Focus();
                GlassEffectInner.BeginAnimation(GlassEffectFirstPass.OpacityProperty, GlassEffectShowAnimation);
                GlassEffectOuter.BeginAnimation(GlassEffectSecondPass.OpacityProperty, GlassEffectShowAnimation);
            }
        }

		private void HideGlassEffect()
		{
			// The effects and the visible dialog grid stay in place here; HandleGlassEffectHidden
			// removes them after the delayed fade ends.
			if (GlassEffectActive)
			{
				GlassEffectActive = false;
				GlassEffectInner.BeginAnimation(GlassEffectFirstPass.OpacityProperty, GlassEffectHideAnimation);
				GlassEffectOuter.BeginAnimation(GlassEffectSecondPass.OpacityProperty, GlassEffectHideAnimation);
			}
		}

		private Boolean TryFindDialogControl(Dialog dialog, out IDialogControl dialogControl)
		{
			// Linear scan; the first control whose Dialog equals the given dialog wins.
			foreach (IDialogControl control in DialogControls)
			{
				if (control.Dialog == dialog)
				{
					dialogControl = control;
					return true;
				}
			}
			dialogControl = null;
			return false;
		}

		private IDialogControl CreateDialogControl(Dialog dialog)
		{
			IDialogControl control = null;

			// Maps each dialog model type to its view control, and the first matching case is
			// used. Every dialog type that is pushed needs a case here: otherwise control stays
			// null and the assignment below throws a NullReferenceException.
			switch (dialog)
			{
				case DialogGeneric _dialog:
					{
						control = new GenericDialog();
						break;
					}
				case DialogTask _dialog:
					{
						control = new LinearTaskControl();
						break;
					}
				case DialogEnterUniqueId _dialog:
					{
						control = new DialogUniqueId();
						break;
					}
				case Main.Binding.DialogSelectEntity _dialog:
					{
						control = new Dialogs.DialogSelectEntity();
						break;
					}
				case Main.Binding.DialogSelectMaterial _dialog:
					{
						control = new Dialogs.DialogSelectMaterial();
						break;
					}
				case Main.Binding.DialogColorPicker _dialog:
					{
						control = new Dialogs.DialogColorPicker();
						break;
					}
				case Main.Binding.DialogImageImportEditor _dialog:
					{
						control = new Dialogs.DialogImageImportEditor();
						break;
					}
				case Main.Plotting.DialogCurveView _dialog:
					{
						control = new Dialogs.DialogCurveView();
						break;
					}
				case Main.Protection.Frontend.DialogSession _dialog:
					{
						control = new Dialogs.DialogSession();
						break;
					}
				case Main.Plotting.DialogSplineEditor _dialog:
					{
						control = new Dialogs.DialogSplineEditor();
						break;
					}
				case Main.Plotting.DialogProtocolCurves _dialog:
					{
						control = new Dialogs.DialogProtocolCurves();
						break;
					}
				case Main.Protection.Frontend.DialogLicenseProviders _dialog:
					{
						control = new Dialogs.DialogLicenseProviders();
						break;
					}
				case Main.DirectoryListDialog _dialog:
					{
						control = new Dialogs.DirectoryListDialog();
						break;
					}
			}

			control.Dialog = dialog;
			control.Shown += HandleDialogControlShown;
			control.Hidden += HandleDialogControlHidden;

			// Each control is cast to UIElement and placed in the modal grid, where it stays until
			// DestroyDialogControl removes it.
			ModalDialogGrid.Children.Add(control as UIElement);
			DialogControls.Add(control);

			return control;
		}

        private void DestroyDialogControl(IDialogControl dialogControl)
        {
            // Undoes CreateDialogControl in turn: the control leaves the list, its handlers are
            // detached, it leaves the grid, and Dialog is cleared last.
            DialogControls.Remove(dialogControl);
            dialogControl.Shown -= HandleDialogControlShown;
            dialogControl.Hidden -= HandleDialogControlHidden;
            ModalDialogGrid.Children.Remove(dialogControl as UIElement);
            dialogControl.Dialog = null;
        }

        private void ShowDialogControl(IDialogControl dialogControl)
        {
            dialogControl.Show();
        }

        private void HideDialogControl(IDialogControl dialogControl)
        {
            dialogControl.Hide();
        }

        private void ShowMenuPage(UserControl page)
        {
            if (CurrentContent == WindowContent.Editor)
            {
                BeginShowAnimation(StartPage);
                BeginHideAnimation(EditorPage);
                CurrentContent = WindowContent.Start;
            }

            if ((page != ActivePage) && Pages.Contains(page))
            {
                BeginShowAnimation(page);
                BeginHideAnimation(ActivePage);
                ActivePage = page;
            }
        }

        /// <summary>
        /// The element is made visible and raised right away, and it always fades from 0, even if
        /// it is already showing.
        /// </summary>
        private void BeginShowAnimation(FrameworkElement element)
        {
            element.Visibility = Visibility.Visible;
            element.SetValue(Canvas.ZIndexProperty, 1);

            DoubleAnimation animation = new DoubleAnimation
            {
                From = 0.0,
                To = 1.0,
                Duration = new Duration(TimeSpan.FromSeconds(0.5)),
            };

            PropertyPath property = new PropertyPath("Opacity");
            Storyboard.SetTarget(animation, element);
            Storyboard.SetTargetProperty(animation, property);

            // A new storyboard is built each time; beginning it on the same Opacity property
            // replaces any fade that is still running on that element.
            Storyboard ground = new Storyboard { Children = { animation } };
            ground.Begin();
        }

        private void BeginHideAnimation(FrameworkElement element)
        {
            DoubleAnimation animation = new DoubleAnimation
            {
                From = 1.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromSeconds(0.5)),
            };

            PropertyPath property = new PropertyPath("Opacity");
            Storyboard.SetTarget(animation, element);
            Storyboard.SetTargetProperty(animation, property);

            Storyboard ground = new Storyboard { Children = { animation } };
            // The element stays visible, at z-index 1 or its earlier value, until the fade ends;
            // only then is it lowered to 0 and collapsed.
            ground.Completed += (object s, EventArgs e) =>
            {
                element.SetValue(Canvas.ZIndexProperty, 0);
                element.Visibility = Visibility.Collapsed;
            };
            ground.Begin();
        }

        public void HandleDialogStackPushed(Object sender, DialogStackChangedEventArgs e)
        {
            // Outside a synchronous queue pass, the event is handed to Events.Defer with the same
            // sender and arguments, and handling stops here.
            if (!Events.Synchronous)
            {
                Events.Defer<DialogStackChangedEventArgs>(HandleDialogStackPushed, sender, e);
                return;
            }

            // A new control is built for each push. For example, pushing B over A shows B's
            // control and hides A's; A's control is kept because A is still active.
            CurrentDialogControl = CreateDialogControl(e.CurrentDialog);
            ShowDialogControl(CurrentDialogControl);

            if (e.PreviousDialog != null && TryFindDialogControl(e.PreviousDialog, out IDialogControl control))
            {
                HideDialogControl(control);
            }

            // Only the first dialog on an empty stack starts the glass fade-in; later pushes find
            // it already active.
            if (!GlassEffectActive)
            {
                ShowGlassEffect();
            }
        }

        public void HandleDialogStackPopped(Object sender, DialogStackChangedEventArgs e)
        {
            if (!Events.Synchronous)
            {
                Events.Defer<DialogStackChangedEventArgs>(HandleDialogStackPopped, sender, e);
                return;
            }

            // e.CurrentDialog is the new top, so control is null once the stack is empty.
            TryFindDialogControl(e.CurrentDialog, out IDialogControl control);
            CurrentDialogControl = control;

            if (CurrentDialogControl != null)
            {
                ShowDialogControl(CurrentDialogControl);
            }

            // Hiding the popped dialog's control raises Hidden, and HandleDialogControlHidden
            // destroys it if that dialog is no longer active. For example, popping B over A shows
            // A again and removes B.
            if (TryFindDialogControl(e.PreviousDialog, out control))
            {
                HideDialogControl(control);
            }

            if (CurrentDialogControl == null)
            {
                HideGlassEffect();
            }
        }

        private void HandleTaskQueueExecuted(object sender, TaskExecutedArgs e)
        {
            // The event is passed to the application dispatcher so the dialog is built on the UI
            // thread; silent tasks open nothing.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!e.Task.Silent)
                {
                    // DialogTask maps to a LinearTaskControl in CreateDialogControl.
                    new DialogTask(e.Task).Open();
                }
            }));
        }

        private void HandleDialogControlShown(object sender, EventArgs e)
        {
        }

        private void HandleDialogControlHidden(object sender, EventArgs e)
        {
            // A dialog that is hidden because a newer one covers it is still active, so its
            // control is kept and shown again on the pop.
            if (sender is IDialogControl control && (!control.Dialog.Active))
            {
                DestroyDialogControl(control);
            }
        }

        private void HandleGlassEffectShown(object sender, EventArgs e)
        {
        }

        private void HandleGlassEffectHidden(object sender, EventArgs e)
        {
            // If a show began during the 0.25 s delay, the flag is true again and the effects and
            // grid are kept.
            if (!GlassEffectActive)
            {
                OuterEffectGrid.Effect = null;
                InnerEffectGrid.Effect = null;
                ModalDialogGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void HandleWindowLoaded(object sender, RoutedEventArgs e)
        {
            // The editor page is initialized and the event timer starts only after the window has
            // loaded.
            EditorPage.Initialize();
            Timer.Start();
        }

        private void HandleWindowUnloaded(object sender, RoutedEventArgs e)
        {
            Timer.Stop();
        }

        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.I && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                Main.Application.Instance.UserInterface.ShowEntityDialog(Main.Application.Instance.UserInterface.InputListener);
            }

            if (e.Key == Key.F12 && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                Fullscreen = !Fullscreen;
            }

            // Copy custom dialog to clipboard.
            if (e.Key == Key.Q && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                // Null when the editor shows no custom dialog; then nothing is copied.
                ITexture2d texture = RenderCustomDialog();

                if (texture != null)
                {
                    PlatformService service = new PlatformService();
                    service.CopyToClipboard(texture);
                }
            }

            // Copy modal dialog to clipboard.
            if (e.Key == Key.W && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                // Null when no modal dialog is open.
                ITexture2d texture = RenderModalDialog();

                if (texture != null)
                {
                    PlatformService service = new PlatformService();
                    service.CopyToClipboard(texture);
                }
            }

            // Copy entity dialog to clipboard.
            if (e.Key == Key.E && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                // Null when the editor shows no entity dialog.
                ITexture2d texture = RenderEntityDialog();

                if (texture != null)
                {
                    PlatformService service = new PlatformService();
                    service.CopyToClipboard(texture);
                }
            }
        }
    }
}
