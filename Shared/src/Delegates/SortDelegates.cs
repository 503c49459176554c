/*
 * Callback signature carrying the chosen sort field and direction.
 */
using Shared.Enums;

namespace Shared.Delegates
{
	public class SortDelegates
	{
		public delegate void OnSortSelected(SortField field, SortDirection direction);
	}
}
