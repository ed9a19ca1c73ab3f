namespace LanvaVan.Base.Lib
{
    /// <summary> Ob Buchungszeilen verdichtet gezeigt werden. </summary>
    public interface ISettingCompressed
    {
        bool ShowCompressed { get; set; }
    }
}
