namespace LanvaVan.Base.Lib
{
    /// <summary> Ob Stornos und stornierte Buchungen gezeigt und durchgestrichen werden. </summary>
    public interface ISettingCancelation
    {
        bool ShowCancelation { get; set; }

        bool StrikeoutCancelation { get; set; }
    }
}
