using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Ein benannter Zeitraum von Begin bis End. </summary>
    public class DatePeriod
    {
        public DatePeriod(string name, DateTime begin, DateTime end)
        {
            Name = name;
            Begin = begin;
            End = end;
        }

        public string Name { get; }

        public DateTime Begin { get; }

        public DateTime End { get; }

        public string ToShortString()
        {
            return Begin.ToShortDateString() + " - " + End.ToShortDateString();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
