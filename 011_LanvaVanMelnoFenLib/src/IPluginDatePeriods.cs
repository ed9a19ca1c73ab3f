/*
 * Plugin contract supplying a sequence of DatePeriod objects via GetDatePeriods.
 */
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	public interface IPluginDatePeriods : IPlugin
	{
        IEnumerable<DatePeriod> GetDatePeriods();
	}
}
