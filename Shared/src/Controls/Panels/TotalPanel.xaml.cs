/*
 * Builds its columns in code from the bound TotalModel: on each binding-context change it counts
 * Labels and, only if the count differs from the last build, recreates one Star column per slot
 * with a label row and a value row. Each generated label binds by an indexed path into the
 * inherited context and takes its colour from FontColor.
 */
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Shared.ViewModels.Ordering.Submodels;

namespace Shared.Controls.Panels
{
    /// <summary>
    /// The order totals row. Its binding context is a TotalModel; every slot of the model's Labels
    /// and Values gets a column, the label small above the value.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TotalPanel : Grid
    {
        public static readonly BindableProperty BackColorProperty = BindableProperty.Create("BackColor", typeof(Color), typeof(TotalPanel), Color.Transparent);
        public Color BackColor
        {
            get { return (Color)GetValue(BackColorProperty); }
            set { SetValue(BackColorProperty, value); }
        }

        public static readonly BindableProperty FontColorProperty = BindableProperty.Create("FontColor", typeof(Color), typeof(TotalPanel), Color.White);
        public Color FontColor
        {
            get { return (Color)GetValue(FontColorProperty); }
            set { SetValue(FontColorProperty, value); }
        }

        /// <summary>
        /// Starts at -1 so that the first context change always builds, even when the count is 0.
        /// </summary>
        private int slots = -1;

        public TotalPanel()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The slot count is fixed for a model, so the columns are rebuilt only when it changes.
            int count = ((BindingContext as TotalModel)?.Labels as ICollection)?.Count ?? 0;
            if (count == slots)
            {
                return;
            }
            slots = count;

            // Both children and column definitions are cleared, so when the count shrinks, for
            // example from 4 to 3, no leftover column or label remains.
            Children.Clear();
            ColumnDefinitions.Clear();
            for (int i = 0; i < count; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Paths such as Labels[2] bind to that slot, so a new model with the same count
                // only rebinds the existing labels without rebuilding them.
                Children.Add(createLabel("Labels[" + i + "]", 10, FontAttributes.None), i, 0);
                Children.Add(createLabel("Values[" + i + "]", 16, FontAttributes.Bold), i, 1);
            }
        }

        private Label createLabel(string path, double fontSize, FontAttributes attributes)
        {
            var label = new Label
            {
                FontSize = fontSize,
                FontAttributes = attributes,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                InputTransparent = true
            };
            label.SetBinding(Label.TextProperty, path);
            label.SetBinding(Label.TextColorProperty, new Binding("FontColor", source: this));
            return label;
        }
    }
}
