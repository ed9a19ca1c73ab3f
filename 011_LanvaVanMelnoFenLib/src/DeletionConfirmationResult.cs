/*
 * Carries the outcome of asking whether some user-deletable objects may be deleted: the objects
 * asked about, a yes/no answer and an optional message.
 */
using System.Collections.Generic;

namespace LanvaVan.MelnoFen.Lib
{
	//--------------------------------------------------------------------------------------------------------------
	public class DeletionConfirmationResult
	{
		//--------------------------------------------------------------------------------------------------------------
		public DeletionConfirmationResult(params IUserDeletableObject[] objects)
		{
			Condition.ArgumentIsNotNull(objects, "objects");

			// Starts as a refusal, so deletion is allowed only by setting CanDelete explicitly.
			CanDelete = false;
			// Keeps the passed array itself; a call with no arguments gives an empty array, not
			// null.
			RequestedObjects = objects;
		}

		//--------------------------------------------------------------------------------------------------------------
		#region - Public properties -
		//--------------------------------------------------------------------------------------------------------------
		public bool CanDelete { get; set; }
		//--------------------------------------------------------------------------------------------------------------
		public bool CanNotDelete { get { return !CanDelete; } }
		//--------------------------------------------------------------------------------------------------------------
		public string Message { get; set; }
		//--------------------------------------------------------------------------------------------------------------
		public IEnumerable<IUserDeletableObject> RequestedObjects { get; private set; } 
		#endregion
		//--------------------------------------------------------------------------------------------------------------


	}
}
