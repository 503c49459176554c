/*
 * Decides whether a customer and order type should reuse an open header instead of starting a new
 * one, and opens that header. UseExisting finds the header and keeps it in a field. Navigate then
 * shows an optional alert and picks a starter: the customizer's if it gives one, otherwise one
 * chosen by header kind.
 */
using System.Linq;
using Shared.Customization;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Enums;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;

namespace Shared.Ordering.Helpers
{
  public class OrderTypeHelper
  {
    Customer customer;
    Type type;

    Setup.Settings settings;

    Ordering.Headers.Base.Header existing;

    /// <summary>
    /// When true, only one header is allowed even if the type itself allows more.
    /// </summary>
    public bool ForceUseOnlyOne;
    public bool ShowAlertBeforeNavigating = true;

    public OrderTypeHelper(Customer customer, Type type, Setup.Settings settings)
    {
      this.customer = customer;
      this.type = type;
      this.settings = settings;
    }
    /// <summary>
    /// No type is set here, so UseExisting always returns false. Navigate uses the header passed
    /// in.
    /// </summary>
    public OrderTypeHelper(Customer customer, Setup.Settings settings, Ordering.Headers.Base.Header headerToUse)
    {
      this.customer = customer;
      this.settings = settings;

      this.existing = headerToUse;
    }
    public bool UseExisting()
    {
      if (type == null)
        return false;

      if (this.ForceUseOnlyOne || type.OnlyOne)
      {
        // Takes the first header that is not deleted and not sent and that matches both the
        // customer and the type. Navigate goes to it.
        existing = Containers.HeaderContainer.All.FirstOrDefault(x => !x.Deleted && !x.Sent && x.HasCustomerLike(customer) && x.HasTypeLike(type));
        if (existing != null)
          return true;
      }

      return false;
    }
    /// <summary>
    /// Being async void, callers cannot await it. Navigate needs existing, which is set by
    /// UseExisting returning true or by the second constructor.
    /// </summary>
    public async void Navigate(Xamarin.Forms.INavigation navigation)
    {
      if (ShowAlertBeforeNavigating)
        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Single Type Allowed", "Only a single entry of this type is allowed.  Taking you to the existing entry now.", "Okay");

      if (App.Customizer != null)
      {
        // A starter from the customizer comes before the built-in ones. For an AR header the "as
        // Order" cast gives null.
        var starter = App.Customizer?.GetStarter(navigation, settings, (existing as Order));
        if (starter != null)
        {
          starter.Start(false);
          return;
        }
      }

      // AR headers use the AR starter. For other headers, the TypeOfHeader parameter chooses
      // check-in, survey or the default order starter.
      if (existing.GetType() == typeof(AR))
        new Starters.ARStarter(navigation, settings, (existing as AR)).Start();
      else
      {
        var reader = new ParameterReader(existing.Parameters);
        if (reader.TypeOfHeader == TypeOfHeader.CheckIn)
          new Starters.CheckInStarter(navigation, settings, (existing as Order)).Start(false);
        else if (reader.TypeOfHeader == TypeOfHeader.Survey)
          new Starters.SurveyStarter(navigation, settings, (existing as Order)).Start();
        else new Starters.OrderStarter(navigation, settings, (existing as Order)).Start(false);
      }
    }
  }
}
