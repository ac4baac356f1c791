/*
 * Dialog for editing a list of DirectoryItem entities passed in by the caller; changes go straight
 * to that list, with no copy to commit or discard. Add runs a coroutine that asks for folders
 * through the user interface and appends each new path. Remove deletes the items whose Selected
 * flag is set, Clear empties the list, and Ok only closes the dialog. Paths already in the list
 * are skipped, and if any were skipped, one warning dialog is shown after all additions.
 */
using System;
using System.Collections;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main
{
    public sealed class DirectoryListDialog : Dialog
    {
        #region Interface.
        public IEntityList ItemList { get; }
        public ICommand AddCommand { get; }
        public ICommand RemoveCommand { get; }
        public ICommand ClearCommand { get; }
        public ICommand OkCommand { get; }
        public void Add()
        {
            Coroutine.Run(AddRoutine, "AddRoutine");
        }
        public void Remove()
        {
            // Selected items are collected first and removed afterwards, so the list is not
            // changed while Filter is being enumerated.
            var v = new System.Collections.Generic.List<DirectoryItem>();
            foreach (var x in ItemList.Filter<DirectoryItem>())
            {
                if (x.Selected)
                {
                    v.Add(x);
                }
            }
            foreach (var x in v)
            {
                ItemList.Remove(x);
            }
            v.Clear();
        }
        public void Clear()
        {
            ItemList.Clear();
        }
        public void Ok()
        {
            Close();
        }
        /// <summary>
        /// Uses exact, case-sensitive string comparison, so "C:\a" and "c:\a" count as different
        /// paths.
        /// </summary>
        private bool HasDuplicates(string path)
        {
            foreach (var x in ItemList.Filter<DirectoryItem>())
            {
                if (x.Path == path)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Initialization.
        public DirectoryListDialog(IEntityList directories) : base(null)
        {
            ItemList = directories;
            AddFeature(AddCommand = new Command()
            {
                Caption = Format.Caption("Add"),
                Description = "Adds a new directory to the list.",
                Glyph = GlyphType.ItemAdd,
                Hotkey = new Hotkey("A"),
                Action = Add
            });
            AddFeature(RemoveCommand = new Command()
            {
                Caption = Format.Caption("Remove"),
                Description = "Removes the selected directories from the list.",
                Glyph = GlyphType.ItemRemove,
                Hotkey = new Hotkey("Delete"),
                Action = Remove
            });
            AddFeature(ClearCommand = new Command()
            {
                Caption = Format.Caption("Clear"),
                Description = "Clears the list of all directories.",
                Glyph = GlyphType.ItemClear,
                Hotkey = new Hotkey("Control + Backspace"),
                Action = Clear
            });
            AddFeature(OkCommand = new Command()
            {
                Caption = Format.Caption("Ok"),
                Description = "Closes the dialog.",
                Glyph = GlyphType.DialogAccept,
                Hotkey = new Hotkey("Enter"),
                Action = Ok
            });
        }
        #endregion

        #region Implementation.
        private IEnumerator AddRoutine(ICoroutineExecution execution)
        {
            var instance = Application.Instance.UserInterface;
            // Set when any chosen path was skipped as a duplicate; the warning appears once at the
            // end, not once per path.
            var duplicates = false;

            var directories = instance.FolderBrowserDialog("Add Directories", string.Empty, true);
            if (directories != null)
            {
                foreach (var item in directories)
                {
                    // Empty entries are skipped without counting as duplicates.
                    if (!string.IsNullOrEmpty(item))
                    {
                        // The check sees items added earlier in this same loop, so a path chosen
                        // twice is added once and also triggers the warning.
                        if (!HasDuplicates(item))
                        {
                            var directory = new DirectoryItem()
                            {
                                Path = item
                            };
                            ItemList.Add(directory);
                        }
                        else
                        {
                            duplicates = true;
                        }
                    }
                    // Yields after every entry, including skipped ones.
                    yield return null;
                }
            }
            if (duplicates)
            {
                var dialog = new DialogWarning("The current list contains duplicates of the speficied path(s).");
                // The routine waits on the warning dialog before finishing.
                yield return dialog.Begin(null);
            }
        }
        #endregion
    }
}
