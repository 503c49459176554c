/*
 * Builds a dashboard tile on a Grid whose look comes from a dashboard item's visual parameters.
 * Each model constructor first runs the parameterless constructor to load the XAML. It then makes
 * the model the binding context and passes its visuals, text and image to construct, which styles
 * the two nested backgrounds, the icon and the label. The count label shows only for type models
 * that have items. A tap runs the bound Command with the binding context as its argument, but only
 * when the control is enabled and the command allows it.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Shared.Dashboard;
using Shared.ViewCellModels.Dashboards;

namespace Shared.Controls.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomDashboardButton : Grid
    {
        /// <summary>
        /// Defaults to null, and a null command makes taps do nothing.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(NavigationButton), default(ICommand), BindingMode.TwoWay);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// A single-item tile never shows the count label.
        /// </summary>
        public CustomDashboardButton(DashboardViewCellModel model)
            : this()
        {
            this.BindingContext = model;
            var visuals = model.Item.DashboardParameters;
            construct(model.Item.DashboardParameters, model.Text, model.Source);
            count.IsVisible = false;
        }

        /// <summary>
        /// A type tile shows the item count text only when the model reports items.
        /// </summary>
        public CustomDashboardButton(DashboardTypeViewCellModel model)
            : this()
        {
            this.BindingContext = model;
            construct(model.Item.DashboardParameters, model.Text, model.Source);

            if (model.HasItems)
            {
                count.IsVisible = true;
                count.Text = model.ItemCountString;
            }
            else
            {
                count.IsVisible = false;
            }
        }

        /// <summary>
        /// The outer background carries the border color, and the inner one is inset by
        /// BorderThickness so a ring of outer color shows as the border; a thickness of 2 leaves a
        /// 2-unit border on each side, while zero or less gives no border.
        /// </summary>
        private void construct(DashboardItem.VisualParameters visuals, string text, ImageSource imageSource)
        {
            outerBackground.Margin = visuals.GetMargin();
            if (visuals.BorderThickness > 0)
            {
                innerBackground.Margin = new Thickness(visuals.BorderThickness);
            }
            else
            {
                innerBackground.Margin = new Thickness(0);
            }
            outerBackground.BackgroundColor = visuals.GetBorderColor();
            innerBackground.BackgroundColor = visuals.GetBackColor();

            icon.Margin = visuals.GetPadding();
            icon.Source = imageSource;
            icon.Color = visuals.GetIconColor();
            icon.HorizontalOptions = visuals.GetHorizontalIconAlign();
            icon.VerticalOptions = visuals.GetVerticalIconAlign();
            // Sizes are requested only when positive; zero or less leaves the icon sized by
            // layout.
            if (visuals.IconHeight > 0)
            {
                icon.HeightRequest = visuals.IconHeight;
            }
            if (visuals.IconWidth > 0)
            {
                icon.WidthRequest = visuals.IconWidth;
            }
            
            // The label uses the same padding as the icon for its margin.
            label.Margin = visuals.GetPadding();
            label.Text = text;

            label.TextColor = visuals.GetFontColor();
            label.FontSize = visuals.FontSize;
            label.FontAttributes = visuals.GetFontAttributes();
            label.HorizontalTextAlignment = visuals.GetHorizontalTextAlign();
            label.VerticalTextAlignment = visuals.GetVerticalTextAlign();
            label.LineHeight = visuals.LineHeight;

            // Both layers get the same radius so the border ring follows the rounded corners.
            this.outerBackground.CornerRadius = (float)visuals.CornerRadius;
            this.innerBackground.CornerRadius = (float)visuals.CornerRadius;
        }

        /// <summary>
        /// The model constructors chain here first so the named elements exist before construct
        /// styles them.
        /// </summary>
        public CustomDashboardButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The binding context, which is the model, goes to both CanExecute and Execute, so the
        /// command receives the tile's model.
        /// </summary>
        void Button_Tapped(object sender, EventArgs e)
        {
            if (!IsEnabled)
            {
                return;
            }
            if (Command != null && Command.CanExecute(this.BindingContext))
            {
                Command.Execute(this.BindingContext);
            }
        }

        void Long_Pressed(object sender, EventArgs e)
        {
            var context = this.BindingContext;
        }
    }
}
