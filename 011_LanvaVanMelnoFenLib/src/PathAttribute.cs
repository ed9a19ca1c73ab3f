using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Attribut für IMenuItem.
    /// </summary>
    public abstract class PathAttribute : Attribute
    {
        /// <summary>
        /// Erzeugt die Attributklasse für alle Menüeinträge ohne Form.
        /// </summary>
        protected PathAttribute(string path)
        {
            Condition.ArgumentIsNotNull(path, "path");
            // The path must be non-null and valid for PathNode; an invalid path fails when the
            // attribute is constructed.
            Condition.ArgumentIs(path, PathNode.IsValidPath, "path", "Ungültiger Pfad");

            Path = path;
        }

        /// <summary>
        /// Ebene des Menüeintrag im Menübaum.
        /// </summary>
        public int Level => PathNode.GetLevel(Path);

        /// <summary>
        /// Pfad des Menüeintrag. Die einzelnen Ebenen sind mit einem Trennzeichen getrennt.
        /// Tragen mehrere Einträge den gleichen Pfad tragen, definieren sie einen zu diesem Pfad gehörigen
        /// Untermenüeintrag. Wenn z.B. "Untermenü", "Untermenü/Menüeintrag 1" und "Untermenü/Menüeintrag 2" angegeben wurde,
        /// Dann gibt es ein Untermenü mit beiden Einträgen Menüeintrag 1 und Menüeintrag 2.
        /// </summary>
        public string Path { get; private set; }
    }
}
