using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using Ixbera.Base;
using Ixbera.Main;

namespace Ixbera.View.Controls
{
///<summary>
/// Console control.
///</summary>
public partial class ConsoleControl : UserControl
{
    public string Title
    {
        get
        {
            return ((string)(GetValue(TitleProperty)));
        }
        set
        {
            SetValue(TitleProperty, value);
        }
    }

    private DispatcherTimer _UpdateTimer;
    private ConsoleCompleterPopup _CompleterPopup;
    public ConsoleCompleterPopup CompleterPopup => _CompleterPopup;


    public ConsoleManager Model
    {
        get {return(DataContext as ConsoleManager);}
    }
    
    public DispatcherTimer UpdateTimer
    {
        get {return(_UpdateTimer);}
    }

    void ScrollDown()
    {
        // Hack to get the internal scroll viewer of items control

        if((OutputItemsControl.Template.FindName("OutputScrollView",OutputItemsControl) is ScrollViewer outputScrollView)) {
            outputScrollView.ScrollToBottom();
        }
    }

    ///<summary>
    /// Apply completion.
    ///</summary>
    void ApplyCompletion()
    {
        // SelectedCompletion is assumed to start with the text already typed; only the part after
        // Model.InputFragment is inserted, so a completion shorter than the fragment would make
        // Substring throw.
        string? completion = CompleterPopup.SelectedCompletion;

        // Make sure the popup contains information
        if(!(string.IsNullOrEmpty(completion))) {
            int caretIndex = InputTextBox.CaretIndex;
            int inputFragmentSize = Model.InputFragment.Length;
            // Example: fragment "pri" (3 chars) and completion "print" insert only "nt" at the
            // caret.
            string completionFragment = completion.Substring(inputFragmentSize);

            // Insert the selected completion at the caret position
            InputTextBox.Text = InputTextBox.Text.Insert(caretIndex,completionFragment);

            // Put focus and reposition the caret so that it goes just after the completion
            InputTextBox.Focus();
            // The caret is placed after the inserted text, so a Tab or dot that follows continues
            // from the completed word.
            InputTextBox.CaretIndex = caretIndex + completionFragment.Length;
        }

        // Close regardless
        CloseCompleterPopup();
    }

    ///<summary>
    /// Open completer popup.
    ///</summary>
    void OpenCompleterPopup()
    {
        CompleterPopup.PlacementTarget = InputTextBox;
        CompleterPopup.Placement = PlacementMode.Bottom;

        // Set placement rectange right at the caret (ending of input fragment)
        int finalCaretIndex = InputTextBox.CaretIndex - 1;
        if(finalCaretIndex >= 0) {
            CompleterPopup.PlacementRectangle = InputTextBox.GetRectFromCharacterIndex(finalCaretIndex,true);
        }

        CompleterPopup.IsOpen = true;
    }

    ///<summary>
    /// Close completer popup.
    ///</summary>
    void CloseCompleterPopup()
    {
        CompleterPopup.IsOpen = false;
    }

    ///<summary>
    /// Get current input.
    ///</summary>
    string GetInput()
    {
        // Only text from the start of the caret's line up to the caret is used, so completions in
        // multi-line input look at the current line alone.
        int characterIndex = InputTextBox.CaretIndex;
        int lineIndex = InputTextBox.GetLineIndexFromCharacterIndex(characterIndex);

        if(lineIndex >= 0) {
            int firstCharacterIndex = InputTextBox.GetCharacterIndexFromLineIndex(lineIndex);

            // Get the index of the character from the current line
            int lineCharacterIndex = characterIndex - firstCharacterIndex;

            return(InputTextBox.GetLineText(lineIndex).Substring(0,lineCharacterIndex));
        }

        // Fallback for when no line index is found: uses the whole text up to the caret.
        return(InputTextBox.Text.Substring(0,characterIndex));
    }

    ///<summary>
    /// Input text box key handler.
    ///</summary>
    void HandleInputTextBoxPreviewKeyDown(object sender,KeyEventArgs e)
    {
        // Read before any key is handled, so Tab completes against the text as it stood before
        // this key press.
        string input = GetInput();

        // Shift+Return falls through and the text box inserts a new line, which is what lets input
        // span several lines.
        if(Keyboard.IsKeyDown(Key.Return) && Keyboard.Modifiers != ModifierKeys.Shift) {
            // Accept the selected completion while the popup is visible
            if(CompleterPopup.IsOpen) {
                ApplyCompletion();
                e.Handled = true;
            }
            // Execute only when the caret is at the end of the input
            else if(!(Model.Scripting) && InputTextBox.CaretIndex == InputTextBox.Text.Length) {
                Model.Execute();
                e.Handled = true;
            }
        }
        else if(Keyboard.IsKeyDown(Key.Escape)) {
            if(CompleterPopup.IsOpen) {
                CloseCompleterPopup();
                e.Handled = true;
            }
        }
        else if(Keyboard.IsKeyDown(Key.Space)) {
            if(CompleterPopup.IsOpen) {
                ApplyCompletion();
                e.Handled = true;
            }
        }
        else if(Keyboard.IsKeyDown(Key.Tab)) {
            // Toggle the popup
            if(CompleterPopup.IsOpen) {
                CloseCompleterPopup();
            }
            else if(Model.UpdateCompletions(input) > 0) {
                Model.CompletionIndex = 0;
                OpenCompleterPopup();
            }

            // Tab is always marked handled so the text box never inserts a tab character or moves
            // focus.
            e.Handled = true;
        }
        else if(Keyboard.IsKeyDown(Key.Down)) {
            // Move to the next completion
            if(CompleterPopup.IsOpen) {
                // Stops at the last completion instead of wrapping around.
                if(Model.CompletionIndex + 1 < Model.Completions.Count) {
                    Model.CompletionIndex += 1;
                }

                e.Handled = true;
            }
        }
        else if(Keyboard.IsKeyDown(Key.Up) && CompleterPopup.IsOpen) {
            // Move to the previous completion
            if(Model.CompletionIndex > 0) {
                Model.CompletionIndex -= 1;
            }

            e.Handled = true;
        }
    }

    ///<summary>
    /// Update timer tick handler.
    ///</summary>
    void HandleUpdateTimerTick(object sender,EventArgs args)
    {
        // Update console model
        if(Model != null && Model.Update()) {
            // Scrolls only when Update reports new output, so the user's scroll position is kept
            // otherwise.
            ScrollDown();
        }
    }

    void HandleLoaded(object sender,RoutedEventArgs args)
    {
        // Give focus to input box
        InputTextBox.Focus();
        UpdateTimer.Start();

        // Scroll down if loading messages from a previous session
        ScrollDown();
        InputTextBox.ScrollToEnd();
    }

    void HandleUnloaded(object sender,RoutedEventArgs args)
    {
        // Loading starts the timer again
        UpdateTimer.Stop();
    }

    void HandleInputTextChanged(object sender,TextChangedEventArgs args)
    {
        string input = GetInput();

        // A trailing dot starts a new member lookup; any other edit only narrows the list already
        // shown.
        if(input.EndsWith(".")) {
            if(Model.UpdateCompletions(input) > 0) {
                // List must not be empty to open popup
                // Begin at the first element
                Model.CompletionIndex = 0;
                OpenCompleterPopup();
            }
            else {
                // If the completions list is empty, close the popup (if it's already closed, nothing will change)
                CloseCompleterPopup();
            }
        }
        else {
            // Filter out completions
            Model.FilterCompletions(input);

            // Go to first completion on each filtering operation
            Model.CompletionIndex = 0;
        }
    }

    void HandleCompleterPopupClosed(object? sender,EventArgs args)
    {

    }

    void HandleDataContextChanged(object sender,DependencyPropertyChangedEventArgs args)
    {
        // Attach data context
        if(args.OldValue is ConsoleManager oldConsole) {
            oldConsole.ScriptingToggle.Toggled -= HandleScriptingToggled;
            // The popup is a separate element outside this control's tree, so it does not inherit
            // the DataContext and has to be handed the new console here.
            _CompleterPopup.DataContext = null;
        }

        if(args.NewValue is ConsoleManager newConsole) {
            newConsole.ScriptingToggle.Toggled += HandleScriptingToggled;
            _CompleterPopup.DataContext = newConsole;
        }
    }

    void HandleCompleterPopupDoubleClick(object sender,MouseButtonEventArgs args)
    {
        ApplyCompletion();
    }

    void HandleScriptingToggled(object? sender,EventArgs e)
    {
        // Just apply small changes
        if(Model.Scripting) {
            // Scripting mode gives the input a fixed height of 480; leaving console mode resets it
            // to a 160 cap, matching the XAML.
            InputScrollView.ClearValue(MaxHeightProperty);

            InputScrollView.Height = 480;
        }
        else {
            InputScrollView.ClearValue(HeightProperty);

            InputScrollView.MaxHeight = 160;
        }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public ConsoleControl()
    {
        InitializeComponent();

        // Define title
        Title = "Interactive Python Console";

        // Create timer
        _UpdateTimer = new DispatcherTimer(DispatcherPriority.Send);
        _UpdateTimer.Interval = TimeSpan.FromMilliseconds(50);
        _UpdateTimer.Tick += HandleUpdateTimerTick;

        // Create and attach completer popup subscribed events
        _CompleterPopup = new ConsoleCompleterPopup();
        _CompleterPopup.Closed += HandleCompleterPopupClosed;
        _CompleterPopup.ListBoxCompletions.MouseDoubleClick += HandleCompleterPopupDoubleClick;
        _CompleterPopup.PopupAnimation = PopupAnimation.Slide;
        // Transparency has to be allowed for the Slide animation to show.
        _CompleterPopup.AllowsTransparency = true;

        // Main window loaded event
        Loaded += HandleLoaded;
        Unloaded += HandleUnloaded;

        // Data context mutation events
        DataContextChanged += HandleDataContextChanged;

        // Input text box subscribed events
        InputTextBox.TextChanged += HandleInputTextChanged;
        InputTextBox.PreviewKeyDown += HandleInputTextBoxPreviewKeyDown;
    }

    #region Dependency

    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register
    (
        "Title",typeof(string),
        typeof(ConsoleControl)
    );

    #endregion
}
}
