using System.ComponentModel;
using Xamarin.Forms;

using Shared.WebApi.Offline.Assets;

namespace Shared.ViewCellModels.Offline
{
	/// <summary>
	/// Selectable row for one offline download set; each tap toggles Selected.
	/// </summary>
	public class OfflineAssetViewCellModel : INotifyPropertyChanged
	{
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		public OfflineAssetSet OfflineAssetSet;

		public string Description { get { return OfflineAssetSet.Description; } }
		public string FileSizeString { get { return OfflineAssetSet.FileSizeString; } }
		public string LastDownloadString { get { return OfflineAssetSet.LastDownloadString; } }

		private bool selected;
		public bool Selected
		{
			get { return selected; }
			// Raises Unselected too because it derives from Selected, even when the value is unchanged.
			set { selected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected")); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Unselected")); }
		}

		public bool Unselected { get { return !Selected; } }

		public Command ItemTappedCommand { get; set; }

		#endregion

		public OfflineAssetViewCellModel(OfflineAssetSet set)
		{
			OfflineAssetSet = set;
			ItemTappedCommand = new Command(new System.Action(tappedMethod));
		}

		private void tappedMethod()
		{
			Selected = !Selected;
		}

		/// <summary>Notifies the view that underlying objects stored in the model have been updated. This method is needed because the PropertyChanged event handler is created within this class. At some point, it might be better to create the handler at a higher level and call this method from within there.</summary>
		public void ReportChanges()
		{
			// A null property name tells bindings that every property may have changed.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
		}
	}
}
