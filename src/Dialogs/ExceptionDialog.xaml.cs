/*
 * Modal dialog that shows an error message and its trace text through two string dependency
 * properties, and closes through a command. ShowMessage is the entry point: it fixes the size at
 * 480 by 360, centers the dialog on the owner if one is given or on the screen otherwise, and
 * blocks until the dialog closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Peldabex.UI.Windows.Controls;
using Peldabex.UI.Presentation;

namespace TunesCare.Dialogs
{
	public class ExceptionDialog : ModernDialog
	{
		private ICommand closeCommand;

		public ExceptionDialog()
		{
			// The command's execute action just closes the window, so any control bound to
			// CloseCommand dismisses the dialog.
			closeCommand = new RelayCommand(o => Close(), null);
		}

		public string Trace
		{
			get { return (string) GetValue(TraceProperty); }
			set { SetValue(TraceProperty, value); }
		}

		public string MSG
		{
			get { return (string)GetValue(MSGProperty); }
			set { SetValue(MSGProperty, value); }
		}

		/// <summary>
		/// Both properties default to an empty string, so an unset message or trace shows blank
		/// text rather than null.
		/// </summary>
		public static readonly DependencyProperty MSGProperty =
			DependencyProperty.Register("MSG", typeof (string), typeof (ExceptionDialog),
				new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty TraceProperty =
			DependencyProperty.Register("Trace", typeof (string), typeof (ExceptionDialog),
				new PropertyMetadata(string.Empty));

		public static readonly RoutedEvent CloseRoutedEvent = EventManager.RegisterRoutedEvent(
			"Close", RoutingStrategy.Bubble, typeof (EventHandler<RoutedEventArgs>), typeof (ExceptionDialog));

		public ICommand CloseCommand
		{
			get { return closeCommand; }
		}

		public static void ShowMessage(string msg, string trace, Window owner = null)
		{
			ExceptionDialog dialog = new ExceptionDialog { MSG = msg, Trace = trace,Width=480,Height=360};
			if (owner != null)
			{
				dialog.Owner = owner;
				dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			else
			{
				dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}

			dialog.ShowDialog();
		}
	}
}
