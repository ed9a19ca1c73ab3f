using System;
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Splits large lists into packages and runs them with progress.
	/// </summary>
	public interface IPluginPackageExecution : IPlugin
	{
		/// <summary>
		/// Executer for splitting list in packages of std size and progress bar
		/// </summary>
		/// <param name="list">List to split in packages></param>
		/// <param name="packageSize">Size of packages</param>
		/// <param name="executePart">Delegate of function donig stuff to package</param>
		/// <param name="message">Progressbar message</param>
        bool ExecuteInPackages(IEnumerable<IPackageExecutionObject> list, int packageSize, Action<IEnumerable<IPackageExecutionObject>> executePart, string message);

	    /// <summary>
	    /// Same as the other overload, but each package runs through the given transaction
	    /// repeater.
	    /// </summary>
	    bool ExecuteInPackages(IEnumerable<IPackageExecutionObject> list, int packageSize, Action<IEnumerable<IPackageExecutionObject>> executePart, IPluginTransactionRepeater repeater, string message);
	}
}
