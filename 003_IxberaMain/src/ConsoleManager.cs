/*
 * Drives an interactive script console: it holds the text being typed, hands it to an
 * IConsoleBackend to run, and copies the output items the backend has queued into an observable
 * list. Each call to Update first trims the oldest output, then drains the backend buffer until
 * Read returns null. Completion goes through the backend's completer, which supplies both the
 * fragment being completed and the filtered candidates kept in Completions. Clear, Execute and the
 * two state toggles are command features registered in the constructor, and F2 opens the console
 * as a menu dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Input;
using Ixbera.Base.Scripting;
using Ixbera.Base.Text;

using static Ixbera.Main.Application;

namespace Ixbera.Main
{
    public class ConsoleManager : Entity, IMenuContext
    {
        /// <summary>
        /// Items read from the backend, oldest first; Update removes from the front when it grows
        /// past InputBufferSize.
        /// </summary>
        private readonly ObservableCollection<ConsoleBufferItem> _outputBuffer;
        private readonly ObservableCollection<string> _completions;
        private readonly List<string> _inputLineBuffer;
        private string _inputFragment;
        private int _inputBufferSize;
        private int _caretIndex;
        private int _caretColumn;
        private int _caretRow;
        private int _completionIndex;
        public String Caption { get { return "Console"; } }
        public String Description { get { return "Interactive Python script development console."; } }
        public int InputBufferSize { get { return _inputBufferSize; } set { Set(ref _inputBufferSize, value); } }
        public int CaretIndex { get { return _caretIndex; } set { Set(ref _caretIndex, value); } }
        public int CaretColumn { get { return _caretColumn; } set { Set(ref _caretColumn, value); } }
        public int CaretRow { get { return _caretRow; } set { Set(ref _caretRow, value); } }
        public int CompletionIndex { get { return _completionIndex; } set { Set(ref _completionIndex, value); } }
        public IConsoleBackend Backend { get; }
        public ObservableCollection<ConsoleBufferItem> OutputBuffer { get { return _outputBuffer; } }
        public ObservableCollection<string> Completions { get { return _completions; } }
        /// <summary>
        /// Reads and writes InputBufferProperty, the registered feature, so this accessor and the
        /// property always hold the same text.
        /// </summary>
        public string InputBuffer { get { return InputBufferProperty.Value; } set { InputBufferProperty.Value = value; } }
        public string InputFragment { get { return _inputFragment; } set { Set(ref _inputFragment, value); } }
        /// <summary>
        /// Both flags forward to their toggles' State, so flipping the toggle command and setting
        /// the property change the same value.
        /// </summary>
        public bool Timestamps { get { return TimestampsToggle.State; } set { TimestampsToggle.State = value; } }
        public bool Scripting { get { return ScriptingToggle.State; } set {  ScriptingToggle.State = value; } }
        public IPropertyString InputBufferProperty { get; }
        public ICommandToggle MenuToggle { get; }
        public ICommand ClearCommand { get; }
        public ICommand ExecuteCommand { get; }
        public ICommandToggle TimestampsToggle { get; }
        public ICommandToggle ScriptingToggle { get; }
        
        public ConsoleManager(IConsoleBackend backend) : base(UniqueId.CreateFromPRNG())
        {
            Backend = backend;
            _outputBuffer = new ObservableCollection<ConsoleBufferItem>();
            _completions = new ObservableCollection<string>();
            _inputLineBuffer = new List<string>();
            
            // Update uses this as the cap on OutputBuffer's item count, not on the length of the
            // input text.
            _inputBufferSize = 1000;

            
            AddFeature(InputBufferProperty = new PropertyString()
            {
                Caption = Format.Caption("InputBuffer"),
                Value = string.Empty
            });
            // Opens the console through the user interface with this object as the menu context.
            AddFeature(MenuToggle = new CommandToggle()
            {
                Caption = Caption,
                Description = Description,
                Glyph = GlyphType.EditorConsole,
                Hotkey = new Hotkey("F2"),
                Action = () => { Instance.UserInterface.ShowMenuDialog(this); },
                Requirements = 128ul
            });
            AddFeature(ClearCommand = new Command()
            {
                Caption = Format.Caption("Clear"),
                Glyph = GlyphType.ConsoleClear,
                Action = Clear
            });
            AddFeature(ExecuteCommand = new Command()
            {
                Caption = Format.Caption("Execute"),
                Glyph = GlyphType.ConsoleExecute,
                Action = Execute
            });
            AddFeature(TimestampsToggle = new CommandToggle()
            {
                Caption = Format.Caption("Timestamps"),
                Glyph = GlyphType.ConsoleTimestamps,
                State = false
            });
            AddFeature(ScriptingToggle = new CommandToggle()
            {
                Caption = Format.Caption("Scripting"),
                Glyph = GlyphType.ConsoleScripting,
                State = false
            });
        }

        /// <summary>
        /// Empty or whitespace-only input is ignored and left in place; otherwise the whole buffer
        /// goes to the backend with false as the second argument, and the input is cleared once
        /// that call returns.
        /// </summary>
        public void Execute()
        {
            if (!string.IsNullOrWhiteSpace(InputBuffer))
            {
                Backend.ExecuteScript(InputBuffer, false);
                InputBuffer = string.Empty;
            }
        }

        public void Clear()
        {
            OutputBuffer.Clear();
        }

        /// <summary>
        /// Inserts a newline at the caret; a caret past the end appends instead, e.g. text "ab"
        /// with caret 5 becomes "ab\n". A caret equal to the length also lands at the end, through
        /// Insert.
        /// </summary>
        public void CommandForceLineBreak()
        {
            if (CaretIndex > InputBuffer.Length)
            {
                InputBuffer += '\n';
            }
            else
            {
                InputBuffer = InputBuffer.Insert(CaretIndex, "\n");
            }
        }

        /// <summary>
        /// Trimming happens before reading, so items added in this call can push the count above
        /// InputBufferSize until the next call; with a cap of 1000 and 1005 items, the 5 oldest are
        /// removed. Returns true only if at least one new item was read.
        /// </summary>
        public bool Update()
        {
            var empty = false;
            var fetch = false;
            
            while (OutputBuffer.Count > InputBufferSize)
            {
                OutputBuffer.RemoveAt(0);
            }
            while (!empty)
            {
                ConsoleBufferItem consoleBufferItem = Backend.Buffer.Read();
                if (consoleBufferItem == null)
                {
                    empty = true;
                }
                else
                {
                    OutputBuffer.Add(consoleBufferItem);
                    fetch = true;
                }
            }
            return fetch;
        }

        /// <summary>
        /// Rebuilds Completions from scratch from the completer's Filter result and returns the
        /// count; an empty result leaves the list empty and returns 0.
        /// </summary>
        public int FilterCompletions(string input)
        {
            InputFragment = Backend.Completer.GetInputFragment(input);
            Completions.Clear();
            foreach (string filter in Backend.Completer.Filter(input))
            {
                Completions.Add(filter); 
            }
            return Completions.Count;
        }

        /// <summary>
        /// Calls the completer's Update with the input first, then does the same filtering as
        /// FilterCompletions.
        /// </summary>
        public int UpdateCompletions(string input)
        {
            Backend.Completer.Update(input);
            FilterCompletions(input);
            return Completions.Count;
        }

        /// <summary>
        /// No work is done when the menu opens or closes.
        /// </summary>
        public void OnShowMenu()
        {
            
        }
        public void OnHideMenu()
        {
            
        }
    }
}
