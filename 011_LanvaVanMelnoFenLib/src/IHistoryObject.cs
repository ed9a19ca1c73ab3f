namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Ein Objekt mit nachvollziehbarer Änderungsgeschichte. </summary>
    public interface IHistoryObject
    {
    }
}
