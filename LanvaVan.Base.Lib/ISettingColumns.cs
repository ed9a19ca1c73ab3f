using System;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Steuerelement mit ein- und ausblendbaren Spalten. </summary>
    public interface ISettingColumns
    {
        event EventHandler ToggleableColumnsChanged;

        event EventHandler VisibleColumnsChanged;

        /// <summary> Die Spalten, die der Benutzer ein- und ausblenden kann. </summary>
        string[] ToggableColumns { get; }

        string[] VisibleColumns { get; set; }

        string GetCaption(string columnName);
    }
}
