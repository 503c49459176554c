/*
 * Builds a dashboard page with two Syncfusion list views, carouselTop and carouselBottom, that
 * snap to a whole item once scrolling stops. The constructor caches each list's visual container,
 * hooks its scroll-state event, and hands the navigation, button grid and header arguments to a
 * new TypeDashboardViewModel. Taps on carousel cells are forwarded to the command on the cell's
 * model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Dashboards;
using Shared.WebApi.Objects;
using Shared.Ordering.Headers.Architects;
using static Shared.Delegates.Delegates;
using Shared.ViewCells.Dashboards;
using Syncfusion.ListView.XForms.Control.Helpers;
using Syncfusion.GridCommon.ScrollAxis;
using Syncfusion.ListView.XForms;
using Shared.ViewCellModels.Dashboards;

namespace Shared.Views.Dashboards
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TypeDashboardView : MOBIContentPage
    {
        /// <summary>
        /// The cached containers expose the scroll rows whose visible lines drive the snapping;
        /// they are read only after InitializeComponent has created the lists.
        /// </summary>
        VisualContainer containerTop;
        VisualContainer containerBottom;

        public TypeDashboardView(HeaderArchitect architect, TypePrompt prompt, OnHeaderCreatedDelegate onHeaderCreated)
		{
			InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            containerTop = Syncfusion.ListView.XForms.Control.Helpers.SfListViewHelper.GetVisualContainer(carouselTop);
            carouselTop.ScrollStateChanged += CarouselTop_ScrollStateChanged;

            containerBottom = Syncfusion.ListView.XForms.Control.Helpers.SfListViewHelper.GetVisualContainer(carouselBottom);
            carouselBottom.ScrollStateChanged += CarouselBottom_ScrollStateChanged;

            // The view model receives gridButtons directly, so it can work with that grid itself
            // rather than only through bindings.
            BindingContext = new TypeDashboardViewModel(Navigation, gridButtons, architect, prompt, onHeaderCreated);
		}

		void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
		{
            // The sender is assumed to be a DashboardCarouselViewCell bound to a
            // DashboardTypeViewCellModel, and the command receives that model as its parameter.
            var cell = (sender as DashboardCarouselViewCell).BindingContext as DashboardTypeViewCellModel;
            if (cell.itemTappedCommand.CanExecute(cell))
            {
                cell.itemTappedCommand.Execute(cell);
            }
		}

        void CarouselTop_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            if (e.ScrollState == ScrollState.Idle)
            {
                // Snapping runs only once the list is idle and its first visible item is partly
                // clipped.
                VisibleLinesCollection visibleLines = containerTop.ScrollRows.GetVisibleLines();
                if (visibleLines[0].IsClipped)
                {
                    // With ItemSize 200, an offset of 80 snaps back to the first visible item,
                    // while 120 moves on to the next one.
                    if (visibleLines[0].ScrollOffset < carouselTop.ItemSize / 2)
                    {
                        carouselTop.LayoutManager.ScrollToRowIndex(visibleLines[0].LineIndex, true);
                    }
                    else
                    {
                        carouselTop.LayoutManager.ScrollToRowIndex(visibleLines[1].LineIndex, true);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same snapping rule as the top carousel, using the bottom list and its
        /// container.
        /// </summary>
        void CarouselBottom_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            if (e.ScrollState == ScrollState.Idle)
            {
                VisibleLinesCollection visibleLines = containerBottom.ScrollRows.GetVisibleLines();
                if (visibleLines[0].IsClipped)
                {
                    if (visibleLines[0].ScrollOffset < carouselBottom.ItemSize / 2)
                    {
                        carouselBottom.LayoutManager.ScrollToRowIndex(visibleLines[0].LineIndex, true);
                    }
                    else
                    {
                        carouselBottom.LayoutManager.ScrollToRowIndex(visibleLines[1].LineIndex, true);
                    }
                }
            }
        }


    }
}
