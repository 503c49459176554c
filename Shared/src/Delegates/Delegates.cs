/*
 * Groups the delegate signatures that callbacks across the app share, so senders and listeners
 * agree on parameters. Because they are nested in a class, they are referenced as
 * Delegates.OnDoneDelegate and so on.
 */
using Shared.Controls.Buttons;
using Shared.Enums;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Auxiliary;
using Shared.ViewCellModels.Items;
using System.Threading.Tasks;

namespace Shared.Delegates
{
	public class Delegates
	{
		public delegate void OnCounterChangedDelegate(int counter);
		/// <summary>
		/// obj defaults to null, so the delegate can be invoked with no argument.
		/// </summary>
		public delegate void OnDoneDelegate(object obj = null);
		public delegate void OnBackDelegate();
		public delegate void OnValueChangedDelegate();
		public delegate void OnStatusChangedDelegate(Status status);
		public delegate void OnStatusTextChangedDelegate(string text);
		public delegate void OnHeaderProblemDelegate();
		/// <summary>
		/// Returns a Task so the invoker can await the handler; with several handlers attached,
		/// only the last handler's Task is returned.
		/// </summary>
		public delegate Task OnCameraVisibilityDelegate(bool isVisible);

		public delegate void OnActionTakenDelegate(string action);
		public delegate void OnActionRequestedDelegate(object obj);

		public delegate void OnHeaderCreatedDelegate(Header header);
		public delegate void OnHeaderDeletedDelegate(Header header);
		public delegate void OnItemDeletedDelegate(Item item);
		public delegate void OnItemModifiedDelegate(Item item);
		public delegate void OnItemFocusedDelegate(ItemViewCellModel item);
		public delegate void OnFlagClickedHandler(TileFlagButtonModel model);
		public delegate void OnItemFlagClickedHandler(Item item, TileFlagButtonModel model);
		public delegate void OnItemTileActionClickedHandler(Item item, TileActionViewModel model);
		/// <summary>
		/// Unlike the others it returns bool; with several handlers attached, invocation yields
		/// only the last one's result.
		/// </summary>
		public delegate bool OnQueryView(string query);

		public delegate void OnCategorySelectedDelegate(Category category);

	}
}
