/*
 * Forwards a tap on this gesture frame to one assignable handler, passing the button itself so a
 * shared handler can tell buttons apart.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Forms9Patch;

namespace BELLABEX.Custom.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyButton : Shared.Controls.Frames.GestureFrame
    {
        public OnSurveyButtonTappedHandler OnTapped;

        public SurveyButton()
        {
            InitializeComponent();
        }

        private void GestureFrame_Tapped(object sender, EventArgs e)
        {
            // When no handler has been assigned, the tap is ignored.
            OnTapped?.Invoke(this);
        }
    }
}
