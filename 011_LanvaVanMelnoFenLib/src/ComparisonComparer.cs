/*
 * Adapts a Comparison<T> delegate to both the generic and non-generic comparer interfaces. One
 * delegate can then serve either sorting API.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.MelnoFen.Lib
{
	public class ComparisonComparer<T> : IComparer<T>, IComparer
	{
		public ComparisonComparer(Comparison<T> comparison)
		{
			// Preconditions
			Condition.ArgumentIsNotNull(comparison, "comparison");

			Comparison = comparison;
		}

		public Comparison<T> Comparison { get; private set; }

		public int Compare(T x, T y)
		{
			return Comparison(x, y);
		}

		public int Compare(object x, object y)
		{
			if (x == null || y == null) {
				return 0;
			}

			Type type = typeof(T);
			// Nulls and objects not assignable to T compare as equal (0) rather than throwing.
			if (!type.IsAssignableFrom(x.GetType()) || !type.IsAssignableFrom(y.GetType())) {
				return 0;
			}

			return Comparison((T)x, (T)y);
		}
	}
}
