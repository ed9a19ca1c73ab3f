using System;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Die EventArgs für den Dialog, der beim Klicken eines MenuItems geöffnet wird
	/// </summary>
	public class FormMenuItemEventArgs : EventArgs
	{
		public FormMenuItemEventArgs(string path, Form form)
		{
			// The null check runs first, so IsValidPath is never handed null.
			Condition.ArgumentIsNotNull(path, nameof(path));
			Condition.ArgumentIs(path, PathNode.IsValidPath, nameof(path), "Ungültiger Pfad");
			Condition.ArgumentIsNotNull(form, nameof(form));

			// The setters are private, so both values stay fixed after construction.
			Path = path;
			Form = form;
		}

		/// <summary>
		/// Das Formular des Dialoges
		/// </summary>
		public Form Form { get; private set; }

		/// <summary>
		/// Der Pfad
		/// </summary>
		public string Path { get; private set; }
	}
}
