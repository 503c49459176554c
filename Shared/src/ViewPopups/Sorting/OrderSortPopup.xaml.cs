/*
 * Builds one tappable row per sort field, each with a caption and a direction label. The chosen
 * field and direction are kept in two fields that start from the caller's current sort. Each tap
 * updates that state through fieldTapped, and showSelection then redraws every direction label.
 * Nothing is reported until Apply, which closes the popup and then hands the final field and
 * direction to the callback.
 */
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Shared.Commands;
using Shared.Enums;
using Shared.ViewModels.Base;
using Xamarin.Forms;
using static Shared.Delegates.SortDelegates;

namespace Shared.ViewPopups.Sorting
{
    /// <summary>
    /// Picks the field and direction the order's item list is sorted by. Tapping the chosen field
    /// again turns its direction around; another field starts ascending.
    /// </summary>
    public partial class OrderSortPopup : PopupPage
    {
        /// <summary>
        /// Source of the rows: each entry gives a field and the caption shown for it, so adding an
        /// entry adds a row and a direction label.
        /// </summary>
        static readonly Dictionary<SortField, string> fieldNames = new Dictionary<SortField, string>
        {
            { SortField.Item, "ITEM NUMBER" },
            { SortField.Description, "DESCRIPTION" },
            { SortField.Quantity, "QUANTITY" },
            { SortField.Modified, "LAST CHANGED" }
        };

        OnSortSelected onSortSelected;
        SortField field;
        SortDirection direction;
        /// <summary>
        /// Filled in the constructor with one label per field; showSelection writes the direction
        /// into these.
        /// </summary>
        Dictionary<SortField, Label> directionLabels = new Dictionary<SortField, Label>();

        public OrderSortPopup(SortField currentField, SortDirection currentDirection, OnSortSelected onSortSelected)
        {
            InitializeComponent();

            this.onSortSelected = onSortSelected;
            field = currentField;
            direction = currentDirection;

            foreach (var entry in fieldNames)
            {
                var grid = new Grid { HeightRequest = 47, ColumnSpacing = 6 };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The labels ignore input, so a tap anywhere on the row reaches the grid's gesture
                // recognizer.
                grid.Children.Add(new Label { Text = entry.Value, TextColor = Color.Black, FontSize = 16, FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center, InputTransparent = true }, 0, 0);

                var label = new Label { TextColor = Color.DimGray, FontSize = 12, FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center, InputTransparent = true };
                grid.Children.Add(label, 1, 0);
                directionLabels[entry.Key] = label;

                // Copied per row so that each tap handler passes its own row's field.
                SortField rowField = entry.Key;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => fieldTapped(rowField);
                grid.GestureRecognizers.Add(tap);

                stack.Children.Add(grid);
            }

            // Runs once before display so the incoming sort is shown.
            showSelection();

            btnApply.Command = new TapCommand(applyMethod, 1000);
            BindingContext = new BasePopupViewModel();
        }

        void fieldTapped(SortField tapped)
        {
            if (tapped == field)
            {
                direction = direction == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
            }
            else
            {
                field = tapped;
                direction = SortDirection.Ascending;
            }

            showSelection();
        }

        void showSelection()
        {
            foreach (var entry in directionLabels)
            {
                // Only the selected field's label gets text, so at most one row shows a direction.
                // For example, starting from Item, tapping Quantity twice leaves Quantity reading
                // DESCENDING and every other row blank.
                entry.Value.Text = entry.Key != field ? "" : (direction == SortDirection.Ascending ? "ASCENDING" : "DESCENDING");
            }
        }

        async void applyMethod()
        {
            // The popup is closed without animation before the callback runs.
            await PopupNavigation.Instance.PopAsync(false);
            onSortSelected?.Invoke(field, direction);
        }
    }
}
