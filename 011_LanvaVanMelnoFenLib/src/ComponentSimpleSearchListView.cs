using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
	public class ComponentSimpleSearchListView : Component, ISimpleSearch
	{
		private IContainer components;

		public ComponentSimpleSearchListView(IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		public ComponentSimpleSearchListView()
		{
			InitializeComponent();
		}

		public ListView ListView { get; set; }

		public bool Search(string text)
		{
			// Preconditions
			if (ListView == null) { return false; }

			// Itera em todos os itens até achar um que contenha o texto
			int n = ListView.Items.Count;
			if (n == 0) { return false; }
			// The search starts at the selected row itself, so a selected row that still matches
			// stays selected; with nothing selected it starts at row 0.
			int i = (ListView.SelectedIndices.Count > 0) ? ListView.SelectedIndices[0] : 0;
			for (int j = 0; j < n; j++)
			{
				// Determina o índice atual
				int k = (i + j) % n;

				// Obtém o item atual
				ListViewItem item = ListView.Items[k];

				// Se o item corresponde
				if (Match(item, text))
				{
					// Seleciona-o
					Select(item);

					// Termina com sucesso
					return true;
				}
			}

			// Caso não tenha encontrado nada, termina sem sucesso
			return false;
		}

		private static bool Match(ListViewItem item, string text)
		{
			// The comparison ignores case by lowering both sides; an empty text matches every row.
			if (item.Text.ToLower().Contains(text.ToLower())) {
				return true;
			}

			// SubItems also includes the item's own text, so that text is tested twice.
			foreach (ListViewItem.ListViewSubItem subitem in item.SubItems)
			{
				// Se o texto do subitem contem o texto passado
				if (subitem.Text.ToLower().Contains(text.ToLower())) {
					return true;
				}
			}

			return false;
		}

		private void Select(ListViewItem item)
		{
			// Desseleciona todos os itens
			ListView.SelectedIndices.Clear();

			// Seleciona o item atual
			ListView.SelectedIndices.Add(item.Index);

			// Rola o listview para que o item esteja visível
			ListView.EnsureVisible(item.Index);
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
