/*
 * Declares a contract exposing one read-only string, TitleInfos.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public interface IMainForm
    {
        string TitleInfos { get; }
    }
}
