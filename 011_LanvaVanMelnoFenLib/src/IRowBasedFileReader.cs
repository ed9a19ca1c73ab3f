using System.Collections.Generic;
using System.Text;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	///     Service which reads a rowbased file. (lines are separated by crlf, no multiline support)
	/// </summary>
	public interface IRowBasedFileReader
	{
        /// <summary>
        /// Reads the file in the given encoding, one string per row.
        /// </summary>
        IEnumerable<string> ReadFile(Encoding encoding);
	}
}
