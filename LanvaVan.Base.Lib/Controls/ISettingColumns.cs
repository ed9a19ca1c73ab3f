using System;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Tabelle, deren Spalten der Benutzer ein- und ausblenden kann. </summary>
    public interface ISettingColumns : ISettingColumnsBase
    {
        /// <summary> Die Spalten, die ein- und ausgeblendet werden können. </summary>
        string[] ToggableColumns { get; }

        event EventHandler ToggleableColumnsChanged;

        event EventHandler VisibleColumnsChanged;

        string GetCaption(string columnName);
    }
}
