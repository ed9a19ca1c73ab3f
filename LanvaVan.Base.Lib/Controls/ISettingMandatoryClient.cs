namespace LanvaVan.Base.Lib
{
    /// <summary> Der gewählte Mandant als Einstellung eines Fensters. </summary>
    public interface ISettingMandatoryClient
    {
        IMandatoryClient MandatoryClient { get; set; }
    }
}
