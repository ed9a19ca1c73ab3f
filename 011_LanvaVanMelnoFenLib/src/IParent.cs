/*
 * Declares an event whose typed argument carries an added IChild.
 */
using System;

namespace LanvaVan.MelnoFen.Lib
{
	public interface IParent
	{
		event EventHandler<TypedEventArgs<IChild>> AddedChild;
	}
}
