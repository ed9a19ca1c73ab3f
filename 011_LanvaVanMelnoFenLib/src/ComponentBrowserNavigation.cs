/*
 * Keeps a back/forward history of objects with a cursor index. BrowseTo drops entries after the
 * cursor, appends the object and moves onto it. BrowseNext and BrowsePrevious only move the
 * cursor, and each move raises Changed.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace LanvaVan.MelnoFen.Lib
{
	public class ComponentBrowserNavigation : Component
	{
		private IContainer components;

		private readonly ArrayList _history = new ArrayList();

		/// <summary>
		/// -1 means nothing has been browsed yet. After the first BrowseTo the index never drops
		/// below 0, so Current is null only before then.
		/// </summary>
		private int _currentIndex = -1;

		public event EventHandler Changed;

		public ComponentBrowserNavigation(IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		public ComponentBrowserNavigation()
		{
			InitializeComponent();
		}

		public int Count
		{
			get
			{
				return _history.Count;
			}
		}

		public object Current
		{
			get
			{
				if (_currentIndex >= 0) {
					return _history[_currentIndex];
				}
				else {
					return null;
				}
			}
		}

		public bool HasNext
		{
			get
			{
				return _currentIndex + 1 < _history.Count;
			}
		}

		public bool HasPrevious
		{
			get
			{
				// Index 0 is the oldest entry, so nothing lies before it.
				return _currentIndex > 0;
			}
		}

		public int Position
		{
			get
			{
				return _currentIndex;
			}
		}

		private void OnChanged()
		{
			if (Changed != null) {
				Changed(this, EventArgs.Empty);
			}
		}

		public void BrowseNext()
		{
			if (!HasNext) {
				throw new InvalidOperationException("! HasNext");
			}

			_currentIndex++;
			OnChanged();
		}

		public void BrowsePrevious()
		{
			if (!HasPrevious) {
				throw new InvalidOperationException("! HasPrevious");
			}

			_currentIndex--;
			OnChanged();
		}

		public void BrowseTo(object o)
		{
			if (o == null) {
				throw new ArgumentNullException("o");
			}

			// Example: with history A,B,C at index 0, browsing to D removes B and C, giving A,D at
			// index 1.
			CutNext();
			_history.Add(o);
			BrowseNext();
		}

		private void CutNext()
		{
			if (HasNext) {
				int i = _currentIndex + 1;
				_history.RemoveRange(i, _history.Count - i);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	}
}
