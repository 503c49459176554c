/*
 * Builds a survey dashboard with one button for each instruction of the current order, placed in
 * successive rows of the supplied grid. A tap is handled by instruction type: checkboxes toggle
 * between "1" and "0", "button" instructions record the current time, "htmllist" opens the item
 * list view, and other types open a view made by the instruction view factory. The tapped button's
 * model is kept so that when a pushed view reports done, that button is refreshed. Each in-place
 * change saves the order at once. Starting over marks the order deleted and leaves through
 * BackMethod.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Shared.Controls.Panels;
using Xamarin.Forms;
using BELLABEX.Custom.Controls;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Factories;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Dashboard;
using Shared.Setup;
using Shared.ViewModels.Base;
using Shared.Views.Instructions.Interfaces;
using BELLABEX.Custom.Views;
using static Shared.Delegates.Delegates;

namespace BELLABEX.Custom.ViewModels
{
    public class CustomSurveyDashboardViewModel : BaseViewModel
    {
        private List<DashboardItem> items = new List<DashboardItem>();
        private Grid gridButtons;
        private Order order;
        private DashboardItem item;
        /// <summary>
        /// Model of the most recently tapped button; it is replaced on every tap, and
        /// onInstructionDone refreshes only this one.
        /// </summary>
        private SurveyButtonViewCellModel viewCellModel;

        public CustomSurveyDashboardViewModel(INavigation navigation, Order currentOrder, Grid buttonGrid)
            : base(navigation)
        {
            gridButtons = buttonGrid;
            order = currentOrder;

            // Buttons are added to the grid once, during construction.
            populateSurvey();
        }

        #region Slideout menu

        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                // A new collection is built on each read; several entries have an empty title.
                return new ObservableCollection<HamburgerMenuItem>
                {
                    new HamburgerMenuItem("HOME", ""),
                    new HamburgerMenuItem("", ""),
                    new HamburgerMenuItem("START OVER", ""),
                    new HamburgerMenuItem("", ""),
                    new HamburgerMenuItem("USER SETUP", ""),
                    new HamburgerMenuItem("HELP", ""),
                    new HamburgerMenuItem("REPORT A PROBLEM", "")
                };
            }
        }

        public async override Task SlideoutAction(object obj)
        {
            // The match ignores case, so the "START OVER" menu title selects this branch; any
            // other entry goes to the base handler.
            if (obj.ToString().ToLower() == "start over")
            {
                if (await Application.Current.MainPage.DisplayAlert("Delete?", "Are you sure you want to start over?  All responses will be deleted and you will be returned to the home screen.", "Yes", "No"))
                {
                    // The order is flagged deleted and saved before leaving, so BackMethod sees
                    // Deleted and pops to the root instead of one page.
                    order.Deleted = true;
                    order.Save(true);
                    BackMethod();
                }
            }
            else base.SlideoutAction(obj);
        }

        #endregion  //Slideout menu

        private void populateSurvey()
        {
            // Row index follows instruction order: the first instruction goes in row 0, the third
            // in row 2.
            int row = 0;
            foreach (var inst in order.Instructions)
                createButton(inst, row++);
        }

        private void createButton(Instruction instruction, int row)
        {
            var model = new SurveyButtonViewCellModel(instruction);

            var surveyButton = new SurveyButton()
            {
                BindingContext = model,
                OnTapped = surveyButtonTapped
            };
            // Each button occupies a single cell in column 0 of its row.
            gridButtons.Children.Add(surveyButton);
            Grid.SetRow(surveyButton, row);
            Grid.SetRowSpan(surveyButton, 1);
            Grid.SetColumn(surveyButton, 0);
            Grid.SetColumnSpan(surveyButton, 1);
        }

        private void surveyButtonTapped(SurveyButton button)
        {
            viewCellModel = button.BindingContext as SurveyButtonViewCellModel;

            var instruction = viewCellModel.Instruction;

            if (instruction.Type.ToLower() == "checkbox")
            {
                // Any value other than "1", including null or empty, becomes "1", so an unset
                // checkbox is checked on its first tap.
                if (instruction.Value == "1")
                    instruction.Value = "0";
                else
                    instruction.Value = "1";

                order.Save(true);
                viewCellModel.NotifyPropertyChanged();
            }
            else if (instruction.Type.ToLower() == "htmllist")
            {
                // The list view receives onInstructionDone, so returning from it refreshes this
                // button.
                var itemsView = new CustomSurveyItemView(order, instruction, onInstructionDone);

                navigation.PushAsync(itemsView, false);
            }
            else if (instruction.Type.ToLower() == "button")
            {
                // A "button" instruction stores the tap time as its value, overwriting any earlier
                // time.
                instruction.Value = DateTime.Now.ToString();

                order.Save(true);
                viewCellModel.NotifyPropertyChanged();
            }
            else
            {
                // If the factory returns null for this type, the tap has no effect.
                IInstructionView view = new InstructionViewFactory().Create(order, instruction, false);

                if (view != null)
                {
                    view.OnDone = onInstructionDone;
                    navigation.PushAsync(view.Page, false);
                }
            }
        }

        private void onInstructionDone(object obj)
        {
            if (viewCellModel != null)
                viewCellModel.NotifyPropertyChanged();
        }

        public override void BackMethod()
        {
            // Goes back one page only when the dashboard is set as the home screen and the order
            // was not deleted; otherwise, including after start over, it returns to the root page.
            if (new SettingsReader(settings).HomeScreen == "dashboard" && !order.Deleted)
                navigation.PopAsync(false);
            else
                navigation.PopToRootAsync(false);
        }
    }
}
