/*
 * Supplies the view models that derive from it with property-change notification, header text and
 * colours, the slideout menu and its actions, wait screens, alerts and an update check. All of
 * them share the static Settings.Instance through the settings property and use the page's
 * INavigation given to the constructor. Header values come from App.Customizer when it sets them
 * and otherwise from the offline state; ViewAppearing raises them again on later appearances.
 * SlideoutCommand passes the tapped title to SlideoutAction, where the lowercased text selects the
 * action.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using System.Threading.Tasks; 
using System.Collections.ObjectModel; 
using System.ComponentModel; 
using Xamarin.Forms; 

using Shared;
using Shared.Setup; 
using Shared.Setup.Config; 
using Shared.General; 
using Shared.Commands; 
using Shared.Views.Startup; 
using Shared.Views.Activation; 
using Shared.Controls.Panels;
using Shared.ServiceInterfaces; 
using AirServices.DTO.Responses; 
using Shared.Views.Categories; 
using Shared.ViewPopups.Scanners; 
using Shared.WebApi; 
using Shared.Ordering.Auxiliary; 
using Shared.Ordering.Elements; 
using Shared.Ordering.Headers; 
using Shared.Views.Offline; 
using OfflineHelper = Shared.Helpers.Offline.OfflineHelper; 
using Shared.Views.Printing; 

namespace Shared.ViewModels.Base
{ 
  public class BaseViewModel : INotifyPropertyChanged
  { 
    /* KEYPAD */
    public OnKeypadRequestHandler KeypadRequest;
    public OnKeypadDismissHandler KeypadDismiss;

    /* NAVIGATION */
    protected INavigation navigation;

    /// <summary>
    /// Both commands are bound to virtual members, so a subclass changes slideout and back
    /// behaviour by overriding SlideoutAction, SlideoutActionCanExecute, BackMethod or
    /// BackCanExecute.
    /// </summary>
    public BaseViewModel(INavigation navigation)
    { 
      this.navigation = navigation;

      SlideoutCommand = new TapCommand(new Action<object>(slideoutMethod), new Func<Object, Boolean>(SlideoutActionCanExecute), 1000);
      BackCommand = new TapCommand(new Action(BackMethod), new Func<Boolean>(BackCanExecute), 1000);
    }

    /// <summary>
    /// CallerMemberName supplies the calling property's name when no argument is given; copying the
    /// event to a local first prevents an unsubscribe between the null check and the call from
    /// causing a null invocation.
    /// </summary>
    protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string property = null)
    { 
      var handler = PropertyChanged; 
      if (handler != null) handler(this, new PropertyChangedEventArgs(property)); 
    }

    /* PUBLIC EVENTS */
    public event PropertyChangedEventHandler PropertyChanged;

    /* PUBLIC COMMANDS */
    public TapCommand BackCommand { get; set; }
    public TapCommand SlideoutCommand { get; set; }

    public virtual Order CurrentOrder
    {
      get { return null; }
    }

    /// <summary>
    /// Null unless a subclass overrides it; the print actions cast it to Order or Item, and a null
    /// or mismatched object reaches them as null.
    /// </summary>
    public virtual Object PrintableObject
    {
      get { return null; }
    }

    protected Dictionary<string, object> baseObjectData = new Dictionary<string, object>();

    /// <summary>
    /// Every view model reads and writes the same static Settings.Instance, so assigning here
    /// replaces it for all pages.
    /// </summary>
    protected Settings settings
    {
      get { return Settings.Instance; }
      set { Settings.Instance = value; }
    }

    protected IFileSystem fileSystem
    {
      get { return DependencyService.Get<IFileSystem>(); }
    }

    public virtual ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
    { 
      get
      { 
        // A new collection is built on each read. SlideoutAction lowercases titles, so "HOME" runs
        // the "home" case; SlideoutActionCanExecute rejects the entry with empty text.
        ObservableCollection<HamburgerMenuItem> hamburgerMenus = new ObservableCollection<HamburgerMenuItem>();
        hamburgerMenus.Add(new HamburgerMenuItem("HOME", ""));
        hamburgerMenus.Add(new HamburgerMenuItem("", ""));
        hamburgerMenus.Add(new HamburgerMenuItem("USER SETUP", ""));
        hamburgerMenus.Add(new HamburgerMenuItem("HELP", ""));
        hamburgerMenus.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));
        return hamburgerMenus; 
      }
    }

    /* HEADER */
    public string HeaderOfflineText 
    { 
      get 
      { 
        string text = ""; 

        // Non-empty customizer text wins even while online, with underscores removed: "OFF_LINE"
        // shows as "OFFLINE". Otherwise the text is "OFFLINE" in offline mode and empty online.
        if (App.Customizer != null && !string.IsNullOrEmpty(App.Customizer.OfflineText))
        { 
          text = App.Customizer.OfflineText.Replace("_", ""); 
        } 
        else 
        { 
          text = ""; 

          if (settings.IsOffline)
          { 
            text = "OFFLINE"; 
          } 
        }

        return text; 
      } 
    }

    public Color OfflineHeaderFontColor
    {
      get
      {
        Color color = Resources.ResourceContainer.Get<Color>("fontLight");
        // Scales the alpha: an opaque fontLight (alpha 1.0) becomes alpha 0.35.
        color = color.MultiplyAlpha(0.35);
        return color; 
      }
    }

    public Color HeaderFontColor 
    { 
      get 
      { 
        if (App.Customizer != null)
        { 
          // A customizer colour with alpha 0 counts as unset and falls through to the theme
          // colours; the two getters below follow the same rule.
          if (App.Customizer.HeaderFontColor.A > 0)
          { 
            return App.Customizer.HeaderFontColor; 
          } 
        }

        if (settings.IsOffline)
        {
          return Resources.ResourceContainer.Get<Color>("fontDark"); 
        }

        return Resources.ResourceContainer.Get<Color>("fontLight"); 
      } 
    } 

    public Color HeaderBackColor 
    { 
      get 
      { 
        if (App.Customizer != null)
        { 
          if (App.Customizer.HeaderBackColor.A > 0)
          { 
            return App.Customizer.HeaderBackColor; 
          } 
        }

        // Offline and online use opposite backgrounds, and HeaderForeColor takes the other colour
        // of the pair.
        if (settings.IsOffline)
        {
          return Resources.ResourceContainer.Get<Color>("colorBackgroundLight"); 
        }

        return Resources.ResourceContainer.Get<Color>("colorBackgroundDark"); 
      } 
    } 

    public Color HeaderForeColor { get 
      { 
        if (App.Customizer != null)
        { 
          if (App.Customizer.HeaderForeColor.A > 0)
          { 
            return App.Customizer.HeaderForeColor; 
          } 
        }

        if (settings.IsOffline)
        { 
          return Resources.ResourceContainer.Get<Color>("colorBackgroundDark"); 
        }

        return Resources.ResourceContainer.Get<Color>("colorBackgroundLight"); 
      } 
    } 

    /// <summary>
    /// Raises the four header properties that depend on settings.IsOffline or App.Customizer;
    /// OfflineHeaderFontColor is not included.
    /// </summary>
    public void NotifyHeaderChanges()
    { 
      NotifyPropertyChanged("HeaderOfflineText"); 
      NotifyPropertyChanged("HeaderFontColor"); 
      NotifyPropertyChanged("HeaderBackColor"); 
      NotifyPropertyChanged("HeaderForeColor"); 
    }

    public virtual string PrimaryHeaderDisplayString
    {
      get { return Resources.ResourceContainer.Get<string>("clientName"); } 
    }

    public virtual string SecondaryHeaderDisplayString
    { 
      get { return ""; } 
    }

    public virtual string SlideoutHeaderString
    { 
      get { return "OPTIONS"; } 
    }

    public virtual Boolean SlideoutActionCanExecute(object obj)
    { 
      if (obj == null) return false;
      if (string.IsNullOrEmpty(obj.ToString())) return false;
      return true;
    }

    /// <summary>
    /// The Task from SlideoutAction is not awaited here, so its exceptions do not reach this
    /// method.
    /// </summary>
    private void slideoutMethod(object obj)
    { 
      SlideoutAction(obj);
    }

    public virtual async Task SlideoutAction(object obj)
    {
      // Lowercasing lets capitalised menu titles match the lowercase case labels below.
      string action = obj.ToString().ToLower();

      switch (action)
      {
        case "home": 
          navigation.PopToRootAsync(false);
          return;

        case "user setup": 
          ActivateSettingsView view = new ActivateSettingsView();
          navigation.PushAsync(view, false);
          break;

        case "view history":
          await ShowWaitScreen("retrieving history...");
          List<Category> categorySet = new List<Category>();
          categorySet.Add(new Category("VIEW HISTORY"));

          Order order = new Order();
          order.Locked = true;

          // A missing UserId property gives a null customer number.
          string userId = settings.User.Properties.FirstOrDefault(x => x.Key == "UserId")?.Value;
          order.Customers.Add(new Customer() { Number = userId });
          order.Types.Add(new Shared.Ordering.Auxiliary.Type() { Value = "VIEW HISTORY" });

          WebApiCategory api = new WebApiCategory(settings);
          CategoryResponseRev obj1 = await api.Get(settings.User, null, categorySet);
          ReadOnlyCategoryView view2 = new ReadOnlyCategoryView(order, obj1.CategorySet, obj1.Categories, categorySet);
          await navigation.PushAsync(view2, false);
          await HideWaitScreen();
          break;

        case "report a problem":
          Views.Help.PageSafeView reportView = new Views.Help.PageSafeView(false, "", "");
          navigation.PushAsync(reportView, false);
          break;

        case "help":
          Views.Help.SlideoutHelpView helpView = new Views.Help.SlideoutHelpView();
          navigation.PushAsync(helpView, false);
          break;

        case "camera scanner setup": 
          CameraConfig configView = new CameraConfig(CurrentOrder);
          navigation.PushAsync(configView, false);
          break;

        case "check for update":
          CheckForApplicationUpdate(false);
          break;

        case "offline":
          OfflineViewV2 offlineView = new OfflineViewV2();
          navigation.PushAsync(offlineView, false);
          break;

        case "offline refresh": 
          OfflineHelper offline = new OfflineHelper(navigation, settings);
          // With no offline data at all, data is requested for the current user. Otherwise new
          // data triggers a refresh, and the alert shown depends on whether PreviousDataDateTime
          // has a value.
          bool isNewDataAvailable = await offline.IsDataNew();

          if (!await offline.IsDataAvailable())
          { 
            string uid = settings.User.Properties.FirstOrDefault(x => x.Key == "UserId")?.Value;
            List<String> users = new List<String>() { uid };
            await offline.Request(users);
            break;
          }

          if (isNewDataAvailable)
          {
            await offline.Refresh();
            break;
          }

          if (!settings.Offline.PreviousDataDateTime.HasValue)
          {
            await DisplayAlert("No Offline Data", "Sorry, but there is currently no offline data available for your user.", "Okay");
            return;
          }

          await DisplayAlert("Up to Date", "Your offline data is already up to date!", "Okay");
          break;

       case "print setup":
          Order printable = PrintableObject as Order;

          PrintSetupView printSetupView = new PrintSetupView(printable);
          navigation.PushAsync(printSetupView, false);
          break; 
 
        case "print receipt": 
          Shared.Ordering.Formats.Format receiptFormat = settings.Bluetooth.ReceiptFormat; 

          if (receiptFormat == null)
          { 
            break;
          }

          Order receiptOrder = PrintableObject as Order;
          await ShowWaitScreen("printing receipt...");
          string receiptValue = ""; 

          // A failed or empty construction falls back to the format's raw Format text. Any failure
          // reading the order's parameters leaves the delay at 5000 ms.
          try
          { 
            receiptValue = receiptFormat.Construct(receiptOrder, null);
          }
          catch
          { 
          }

          if (string.IsNullOrEmpty(receiptValue))
          { 
            receiptValue = receiptFormat.Format;
          }

          int receiptDelay = 5000;

          try
          { 
            Shared.Ordering.Auxiliary.ParameterReader params1 = new Shared.Ordering.Auxiliary.ParameterReader(receiptOrder.Parameters);
            receiptDelay = params1.PrintingReceiptDelayMillis; 
          }
          catch
          { 
          }

          await DependencyService.Get<ServiceInterfaces.IBluetooth>().SendData(settings.Bluetooth.PrinterName, receiptValue, receiptDelay);
          await HideWaitScreen();
          break; 

        case "print tags": 
          Shared.Ordering.Formats.Format format2 = settings.Bluetooth.LabelFormat; 

          if (format2 == null)
          { 
            break;
          }

          Order tagsOrder = PrintableObject as Order;
          await ShowWaitScreen("printing labels..."); 
          string printerName = settings.Bluetooth.PrinterName;

          // On iOS the label printer is addressed by PrinterAddress instead of PrinterName; the
          // single-tag case below always uses PrinterName.
          if (Device.RuntimePlatform == Device.iOS)
          { 
            printerName = settings.Bluetooth.PrinterAddress;
          }
          
          int tagsDelay = 800;

          try
          { 
            Shared.Ordering.Auxiliary.ParameterReader params2 = new Shared.Ordering.Auxiliary.ParameterReader(tagsOrder.Parameters); 
            tagsDelay = params2.PrintingDelayMillis; 
          }
          catch
          { 
          }

          // tagsOrder must be a non-null Order, because All() is called outside any try. Items go
          // out one at a time, each awaited, and only items PrintHelper allows are printed. Each
          // printed item is marked with the format name and saved.
          foreach (Item item in tagsOrder.All())
          { 
            Helpers.Printing.PrintHelper helper = new Helpers.Printing.PrintHelper(item);

            if (!helper.CanPrintTag())
            { 
              continue;
            }

            string tagsValue = format2.Construct(item); 
            await DependencyService.Get<ServiceInterfaces.IBluetooth>().SendData(printerName, tagsValue, tagsDelay);
            item.PrintedLabel = format2.Name;
            item.Printed = true; 
            item.Save(true);
          }

          await HideWaitScreen();
          break; 

        case "print tag": 
          Shared.Ordering.Formats.Format format3 = settings.Bluetooth.LabelFormat; 

          if (format3 == null)
          { 
            break;
          }

          // Expects PrintableObject to be an Item; its Order supplies the printing delay, which
          // stays at 800 ms on any failure.
          Item tagItem = PrintableObject as Item; 
          Helpers.Printing.PrintHelper tagHelper = new Helpers.Printing.PrintHelper(tagItem);

          if (!tagHelper.CanPrintTag())
          { 
            break;
          }

          await ShowWaitScreen("printing tag...");
          string tagValue = format3.Construct(tagItem);
          int tagDelay = 800;

          try
          { 
            Shared.Ordering.Auxiliary.ParameterReader params3 = new Shared.Ordering.Auxiliary.ParameterReader(tagItem.Order.Parameters); 
            tagDelay = params3.PrintingDelayMillis; 
          }
          catch
          { 
          }

          await DependencyService.Get<ServiceInterfaces.IBluetooth>().SendData(settings.Bluetooth.PrinterName, tagValue, tagDelay);
          tagItem.PrintedLabel = format3.Name;
          tagItem.Printed = true;
          tagItem.Save(true);
          await HideWaitScreen();
          break; 
      }
    }

    public virtual Boolean BackCanExecute()
    { 
      return true;
    }

    public virtual void BackMethod()
    { 
      navigation.PopAsync(false);
    }

    public virtual void ViewAppearing(bool firstApperance)
    { 
      // Header values are raised again only when returning to a page already shown, which picks up
      // offline or customizer changes made elsewhere.
      if (!firstApperance)
      {
        NotifyHeaderChanges();
      }
    }

    public virtual void OnActivated()
    { 
    }

    public virtual void ViewDisappearing()
    { 
    }

    public virtual void OnDispose()
    { 
    }

    protected async Task ShowWaitScreen(string text)
    { 
      await LoadingPage.Show(text);
    }

    protected async Task HideWaitScreen()
    { 
      await LoadingPage.Hide();
    }

    public async Task DisplayAlert(string title, string message, string cancel)
    { 
      await Application.Current.MainPage.DisplayAlert(title, message, cancel); 
    }

    /// <summary>
    /// Returns true when the accept button is chosen; both overloads show the alert on
    /// Application.Current.MainPage.
    /// </summary>
    public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
    { 
      return await Application.Current.MainPage.DisplayAlert(title, message, accept, cancel); 
    }

    protected void RestartApplication()
    { 
      // Replacing MainPage discards the whole navigation stack and starts again from the splash
      // view.
      Application.Current.MainPage = new NavigationPage(new StartupSplashView());
    }

    /// <summary>
    /// A background check shows no loading page and no up-to-date alert, but a new version still
    /// prompts the user. Any exception hides the loading page and ends the check without a message.
    /// </summary>
    protected async void CheckForApplicationUpdate(bool isInBackground = true)
    { 
      if (!isInBackground)
      {
        await LoadingPage.Show("checking for application updates...");
      }

      try
      { 
        DeviceVersion version = new DeviceVersion(settings); 
        DeviceVersionInfo publishedVersionInfo = await version.Check();

        if (publishedVersionInfo.IsNewVersionAvailable)
        {
          await Task.Delay(3000); 

          if (!isInBackground)
          {
            await LoadingPage.Hide();
          }

          bool download = await DisplayAlert("New Version Available", "An updated version " + publishedVersionInfo.FullVersion + " is available.\r\n\r\nWould you like to download this version now?", "Yes", "No");

          if (download)
          { 
            // Only accepting opens the update page; declining leaves the app as it is.
            version.ShowUpdatePage(); 
            return; 
          } 
        }
        else if (!isInBackground)
        { 
          await LoadingPage.Hide(); 
          await DisplayAlert("Up to Date", "You are currently up to date!", "Okay"); 
        } 
      } 
      catch (Exception ex)
      {
        await LoadingPage.Hide();
      }
    }
  }
}
