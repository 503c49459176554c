/*
 * Chooses one of two cached row templates for an option cell model by the option's type, and
 * builds each row in code as a three-column grid. Read-only and substitute options get a row
 * without icon or alert mark and with an italic value. Every other option gets the full actionable
 * row.
 */
using System.Reflection;
using Xamarin.Forms;

using Shared.Controls.Images;
using Shared.ViewCellModels.Options;

namespace Shared.TemplateSelectors.Options
{
    /// <summary>
    /// Rows of the item's option list (OptionViewCellModel). An option the user acts on shows its
    /// type icon, description, value and a mark while it is required and empty; a read-only option
    /// (and the substitute line) shows its description and value only.
    /// </summary>
    public class OptionTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template is created once per selector and reused, while its factory runs for every
        /// cell the list creates.
        /// </summary>
        private readonly DataTemplate optionTemplate = new DataTemplate(() => createCell(true));
        private readonly DataTemplate readOnlyTemplate = new DataTemplate(() => createCell(false));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The type is compared lower-cased, so "ReadOnly" matches too. A null item, option or
            // type becomes empty and gets the actionable template.
            string type = ((item as OptionViewCellModel)?.Option?.Type ?? "").ToLower();
            if (type == "readonly" || type == "substitute")
            {
                return readOnlyTemplate;
            }
            return optionTemplate;
        }

        private static ViewCell createCell(bool actionable)
        {
            // The first column is 0 wide for read-only rows so the text starts at the left edge.
            // The last 24-unit column stays reserved for the alert mark either way, and the two
            // auto rows hold description and value.
            var grid = new Grid
            {
                Padding = new Thickness(6, 3),
                ColumnSpacing = 6,
                RowSpacing = 0,
                MinimumHeightRequest = 50,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = actionable ? 40 : 0 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 24 }
                },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } }
            };
            grid.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

            if (actionable)
            {
                var icon = new ColorizedImage { HeightRequest = 36, VerticalOptions = LayoutOptions.Center };
                icon.SetBinding(Image.SourceProperty, "Icon");
                // A dynamic resource, so the tint follows resource changes while the cell is
                // shown.
                icon.SetDynamicResource(ColorizedImage.ColorProperty, "colorBackgroundLight");
                // Columns 0 to 1 and rows 0 to 2 make the icon span both text rows; the alert mark
                // does the same in the last column.
                grid.Children.Add(icon, 0, 1, 0, 2);

                var alert = new Image
                {
                    Source = ImageSource.FromResource("Shared.Resources.Images.circle_alert.png", typeof(OptionTemplateSelector).GetTypeInfo().Assembly),
                    HeightRequest = 20,
                    VerticalOptions = LayoutOptions.Center
                };
                alert.SetBinding(VisualElement.IsVisibleProperty, "AlertVisible");
                grid.Children.Add(alert, 2, 3, 0, 2);
            }

            var description = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold };
            description.SetBinding(Label.TextProperty, "Description");
            description.SetDynamicResource(Label.TextColorProperty, "fontDark");
            grid.Children.Add(description, 1, 0);

            var value = new Label { FontSize = 14, FontAttributes = actionable ? FontAttributes.None : FontAttributes.Italic };
            value.SetBinding(Label.TextProperty, "Value");
            value.SetDynamicResource(Label.TextColorProperty, "colorBackgroundDark");
            grid.Children.Add(value, 1, 1);

            return new ViewCell { View = grid };
        }
    }
}
