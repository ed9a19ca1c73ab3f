namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Eine einem Benutzer erteilte Berechtigung auf einen Pfad; sie gilt auch für alle Pfade darunter. </summary>
    public class Authorization : UserDeletableObject
    {
        public Authorization(User user, string path)
            : base((IUserDeletableObject)null)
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
