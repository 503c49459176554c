/*
 * Lists the current user's setup values and offers a guarded way back into activation. The
 * constructor copies the shared settings' user properties into Settings and appends DeviceId and
 * InstallId as extra rows, so the shared settings must already be loaded. ReactivateCommand asks
 * for confirmation and asks again when unsent orders exist. It then pushes ActivateSupplierView.
 */
using System; 
using System.Linq; 
using System.Collections.ObjectModel; 
using Xamarin.Forms; 

using Shared;
using Shared.Commands; 
using Shared.Views.Activation; 
using Shared.Extensions; 
using Shared.Setup.Config; 
using Shared.Ordering.Containers; 
using Shared.ViewModels.Base; 

namespace Shared.ViewModels.Activation
{ 
  public class ActivationSettingsViewModel : BaseViewModel
  { 
    /* PUBLIC OVERRIDES */
    public override string SecondaryHeaderDisplayString
    { 
      get { return "CURRENT SETUP"; }
    }

    /* PUBLIC PROPERTIES */
    public ObservableCollection<UserProperty> Settings { get; set; } = new ObservableCollection<UserProperty>(); 

    /* PUBLIC COMMANDS */
    public TapCommand ReactivateCommand { get; set; }

    public ActivationSettingsViewModel(INavigation navigation)
      : base(navigation)
    { 
      Settings.AddRange(settings.User.Properties);

      // These rows are added only to the displayed collection, not to settings.User.Properties.
      UserProperty property = new UserProperty(); 
      property.Key = "DeviceId"; 
      property.Value = settings.User.DeviceId; 
      Settings.Add(property);

      property = new UserProperty(); 
      property.Key = "InstallId"; 
      property.Value = settings.User.InstallId; 
      Settings.Add(property);

      ReactivateCommand = new TapCommand(new Action(reactivateMethod), 1000);
    }

    private async void reactivateMethod()
    { 
      bool canReactivate = await DisplayAlert("Proceed?", "Reactivating will result in your local data being reset.  Are you sure you want to proceed?", "Yes", "No"); 

      if (!canReactivate)
      { 
        return;
      }

      // An order header counts as unsent when it is neither sent nor deleted.
      bool hasUnsentOrders = HeaderContainer.All.Any(x => !x.Sent && !x.Deleted);

      if (hasUnsentOrders)
      { 
        bool sendNow = await DisplayAlert("Are you sure?", "You have unsent orders on your device.\r\n\r\nReactivating will delete those PERMANENTLY!\r\n\r\n Do you wish to proceed with reactivating?", "Yes, reactivate", "No, return to my orders");

        if (!sendNow)
        {
          // Declining here returns to the root page rather than staying on this one.
          navigation.PopToRootAsync(false); 
          return; 
        }
      }

      ActivateSupplierView view = new ActivateSupplierView(); 
      navigation.PushAsync(view, false);
    }
  }
}
