namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Ein Objekt, das einem <see cref="IParent"/> als Kind hinzugefügt wird. </summary>
    public interface IChild
    {
    }
}
