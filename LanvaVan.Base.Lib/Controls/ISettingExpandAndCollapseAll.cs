namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Baum, der sich ganz auf- und zuklappen lässt. </summary>
    public interface ISettingExpandAndCollapseAll
    {
        void CollapseAll();

        void ExpandAll();
    }
}
