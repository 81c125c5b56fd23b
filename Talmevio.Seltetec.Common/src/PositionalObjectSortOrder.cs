using System.Collections.Generic;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Compare function object for comparing positional objects.
	/// </summary>
	public class PositionalObjectSortOrder : IComparer<IPositionalObject>
	{
		#region IComparer<IPositionalObject> members
		/// <summary>
		/// Compares X to Y to determine equality or sort order.
		/// </summary>
		/// <param name="x">Object to compare to.</param>
		/// <param name="y">Object being compared.</param>
		/// <returns>
		/// -1 if X should come before Y.
		///  0 if X is equal to Y.
		///  1 if X should come after Y.
		/// </returns>
		public int Compare(IPositionalObject x, IPositionalObject y)
		{
			// The result is the sign of Position.CompareTo, not necessarily -1 or 1. A null x or y
			// throws NullReferenceException.
			return x.Position.CompareTo(y.Position);
		}
		#endregion
	}
}
