namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Eine definierte Berechtigung: Pfad, Name und Beschreibung. </summary>
    public class AuthorizationType
    {
        public AuthorizationType(string path, string name, string description)
        {
            Path = path;
            Name = name;
            Description = description;
        }

        public string Path { get; }

        public string Name { get; }

        public string Description { get; }
    }
}
