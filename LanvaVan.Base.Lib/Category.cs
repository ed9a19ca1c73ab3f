namespace LanvaVan.Base.Lib
{
    /// <summary> Die Kategorie eines Kontos; sie wird nur weitergegeben. </summary>
    public class Category
    {
        public Category(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
