// Stand-in for the Ookii.Dialogs task dialog, which needs Windows: it prints its icon, title and
// instruction. With one button it returns that button; with several it reads the answer from the
// console, the button's name (Yes), and anything else or the end of input answers Cancel.
using System;
using System.Collections.Generic;

namespace Ookii.Dialogs {
	public enum ButtonType { Ok, Yes, Cancel }

	public enum TaskDialogIcon { Error, Warning, Information }

	public class TaskDialogButton {
		public readonly ButtonType ButtonType;

		public TaskDialogButton(ButtonType type) {
			ButtonType = type;
		}
	}

	public class TaskDialog : IDisposable {
		public string WindowTitle;
		public string MainInstruction;
		public TaskDialogIcon MainIcon;
		public bool AllowDialogCancellation;
		public readonly List<TaskDialogButton> Buttons = new List<TaskDialogButton>();

		public TaskDialogButton ShowDialog(object owner) {
			Console.WriteLine("[" + MainIcon + "] " + WindowTitle + ": " + MainInstruction);

			if (Buttons.Count == 1) return Buttons[0];

			Console.WriteLine(string.Join("/", Buttons.ConvertAll(b => b.ButtonType)) + "?");
			string answer = Console.ReadLine();
			return Buttons.Find(b => b.ButtonType.ToString() == answer) ?? Buttons.Find(b => b.ButtonType == ButtonType.Cancel);
		}

		public void Dispose() { }
	}
}
