namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Eine einem Benutzer erteilte Berechtigung auf einen Pfad. </summary>
    public class Authorization
    {
        public Authorization(User user, string path)
        {
            Condition.ArgumentIsNotNull(user, "user");
            Condition.ArgumentIsNotNull(path, "path");
            User = user;
            Path = path;
        }

        public User User { get; }

        public string Path { get; }
    }
}
