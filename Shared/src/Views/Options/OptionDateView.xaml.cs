/*
 * Shows a page for choosing a date for an item's option, built on an OptionDateViewModel that
 * serves as its binding context. The view model's back and done callbacks are passed on to the
 * page's OnBack and OnDone delegates. The back and complete buttons stay hidden while dpDate has
 * focus.
 */
using Shared.ViewModels.Options;
using Shared;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Views.Options.Interfaces;
using Shared.ViewModels.Options.Base;
using Shared.Resources;
using static Shared.Delegates.Delegates;
using Shared.Controls.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Views.Options
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class OptionDateView : MOBIContentPage, IOptionView
  {
    #region Properties
    public OnDoneDelegate OnDone { get; set; }
    public OnBackDelegate OnBack { get; set; }

    public ContentPage Page
    {
      get { return this; }
    }
            #endregion

    #region Constructors
    public OptionDateView(Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
    {
      InitializeComponent();

      NavigationPage.SetHasNavigationBar(this, false);

      // The view model receives this page's Navigation.
      var viewModel = new OptionDateViewModel(Navigation, item, option, keepAliveOnDone, isTileVisible);

      // When no tile is shown, the grid is hidden rather than left empty.
      if (isTileVisible)
        gridItemTile.Children.Add(viewModel.CreateItemTile());
      else
        gridItemTile.IsVisible = isTileVisible;

      BindingContext = viewModel;

      viewModel.OnBack = () => OnBack?.Invoke();
      // The view model's argument is dropped, so OnDone always receives the option given to the
      // constructor.
      viewModel.OnDone = (obj) => OnDone?.Invoke(option);
    }
            #endregion

    #region Methods

    protected override void OnAppearing()
    {
      base.OnAppearing();

      dpDate.Focus();
    }

    public void ApplySaveFunctionality(bool enabled)
    {
      (BindingContext as BaseOptionViewModel).EnableSaving = enabled;
    }

    /// <summary>
    /// The buttons reappear when dpDate loses focus.
    /// </summary>
    private void dpDate_Focused(object sender, FocusEventArgs e)
    {
      btnBack.IsVisible = false;
      btnComplete.IsVisible = false;
    }

    private void dpDate_Unfocused(object sender, FocusEventArgs e)
    {
      btnBack.IsVisible = true;
      btnComplete.IsVisible = true;
    }
    #endregion
  }
}
