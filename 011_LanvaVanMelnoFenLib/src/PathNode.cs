/*
 * Represents a node in a slash-separated hierarchy, identified by a fixed path whose segments may
 * carry a group prefix before a single hyphen. Static helpers validate paths and names, and derive
 * the level, name, group and parent path from the path string. The instance properties delegate to
 * those helpers. Nodes sort by level, then parent path, then caption, and raise Changed only when
 * Enabled actually flips.
 */
using System;
using System.Security.Principal;

namespace LanvaVan.MelnoFen.Lib
{
    public class PathNode : IComparable, IComparable<PathNode>
    {
        /// <summary>
        /// Raised through OnChanged, which only the Enabled setter calls, and only on a real
        /// change; edits to Caption and Description do not fire it.
        /// </summary>
        public event EventHandler Changed;

        private readonly System.Drawing.Image _image;
        
        private readonly string _path;

        private readonly string _rank;

        private string _caption;

        private string _description;

        private bool _enabled = true;

        public const char DELIMITER_GROUP = '-';

        public const char DELIMITER_PATH = '/';

        /// <summary>
        /// The empty path is the root; it splits into one empty segment, so its level is 0 and its
        /// name is empty.
        /// </summary>
        public const string PATH_ROOT = "";

        public PathNode(string path, string rank, string caption, string description, System.Drawing.Image image, bool enabled)
        {
            // Null paths, and paths with any segment holding two or more hyphens, are rejected
            // with ArgumentException.
            if (!IsValidPath(path))
            {
                throw new ArgumentException("Ungültiger Pfad " + path);
            }

            this._path = path;
            this._rank = rank;
            this._caption = caption;
            this._description = description;
            this._image = image;
            this._enabled = enabled;
        }

        public string Caption
        {
            get { return this._caption; }
            set { this._caption = value; }
        }

        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        public bool Enabled
        {
            get { return this._enabled; }
            set
            {
                // This guard keeps Changed from firing when the same value is assigned again.
                if (value != this._enabled)
                {
                    this._enabled = value;
                    OnChanged();
                }
            }
        }

        public string Group
        {
            get { return GetGroup(this.Name); }
        }

        public System.Drawing.Image Image
        {
            get { return this._image; }
        }

        public bool IsRoot
        {
            get { return this._path == PATH_ROOT; }
        }

        public int Level
        {
            get { return GetLevel(this.Path); }
        }

        public string Name
        {
            get { return GetName(this.Path); }
        }

        public string ParentPath
        {
            get { return GetParentPath(this.Path); }
        }

        public string Path
        {
            get { return this._path; }
        }

        protected virtual void OnChanged()
        {
            Changed?.Invoke(this, System.EventArgs.Empty);
        }

        #region IComparable, IComparable<PathNode> member

        public int CompareTo(object obj)
        {
            return CompareTo((PathNode)obj);
        }

        public int CompareTo(PathNode other)
        {
            // The ordering key is level first, then parent path, then caption with null treated as
            // empty. The root skips the parent step because GetParentPath throws on it. A null
            // other throws NullReferenceException here.
            int comparison = this.Level.CompareTo(other.Level);
            if (comparison == 0 &&
                this.Path != PATH_ROOT)
            {
                comparison = this.ParentPath.CompareTo(other.ParentPath);
            }
            if (comparison == 0)
            {
                comparison = (this.Caption ?? "").CompareTo(other.Caption ?? "");
            }

            return comparison;
        }

        #endregion IComparable, IComparable<PathNode> member

        public static string GetGroup(string name)
        {
            if (!IsValidName(name))
            {
                throw new ArgumentException("Ungültiger Name");
            }

            // Only the text before the hyphen is the group, so "abc-de" gives "abc"; a name
            // without a hyphen has group "".
            var index = name.IndexOf(DELIMITER_GROUP);
            if (index >= 0)
            {
                return name.Substring(0, index);
            }

            return "";
        }

        public static int GetLevel(string path)
        {
            if (!IsValidPath(path))
            {
                throw new ArgumentException("Ungültiger Pfad", "path");
            }

            // This counts separators, so "a/b/c" splits into three parts and gives level 2; both
            // "" and "a" give level 0.
            return path.Split(DELIMITER_PATH).Length - 1;
        }

        public static string GetName(string path)
        {
            if (!IsValidPath(path))
            {
                throw new ArgumentException("Ungültiger Pfad.");
            }

            if (path == PATH_ROOT)
            {
                return PATH_ROOT;
            }

            // Takes the text after the last slash, so "a/b-c" yields "b-c"; a path without a slash
            // is returned whole.
            var index = path.LastIndexOf(DELIMITER_PATH);
            return path.Substring(index + 1);
        }

        public static string GetParentPath(string path)
        {
            if (!IsValidPath(path))
            {
                throw new ArgumentException("Ungültiger Pfad.");
            }

            if (path == PATH_ROOT)
            {
                throw new InvalidOperationException("Die Wurzel hat kein Eltern.");
            }

            // Cuts at the last slash, so "a/b/c" gives "a/b".
            var index = path.LastIndexOf(DELIMITER_PATH);
            return path.Substring(0, index);
        }

        public static bool IsValidName(string name)
        {
            if (name == null)
            {
                return false;
            }

            // der Name darf nur einmal einen Gruppennamen haben
            if (name.IndexOf(DELIMITER_GROUP) != name.LastIndexOf(DELIMITER_GROUP) ||
                name.IndexOf(DELIMITER_PATH) >= 0)
            {
                return false;
            }

            // Reached only for names with at most one hyphen and no slash, including the empty
            // name.
            return true;
        }

        public static bool IsValidPath(string path)
        {
            if (path == null)
            {
                return false;
            }

            // Every segment is checked on its own, so the empty segments in "a//b" pass while
            // "a-b-c/d" fails.
            foreach (var name in path.Split(DELIMITER_PATH))
            {
                if (!IsValidName(name))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
