/*
 * Holds an unchangeable pair: the dialog now on top and the dialog it replaced or covered, either
 * of which may be null.
 */
namespace Ixbera.Main.Binding
{
	using System;
	
	public sealed class DialogStackChangedEventArgs : EventArgs
	{
		public Dialog CurrentDialog
		{
			get;
		}
		
		public Dialog PreviousDialog
		{
			get;
		}

		public DialogStackChangedEventArgs(Dialog currentDialog, Dialog previousDialog)
		{
			this.CurrentDialog = currentDialog;
			this.PreviousDialog = previousDialog;
		}
	}
}
