namespace Shared.Controls.Panels
{
    /// <summary>
    /// One line of the header's slide-out menu. Tapping it sends its key (Icon, unless that is an
    /// image file name) or else its Text to the page's SlideoutCommand; an empty Text is a gap between groups of lines. Alert and Warning mark the
    /// line (red, amber) for something still required or worth a look.
    /// </summary>
    public class HamburgerMenuItem
    {
        public string Text { get; set; }
        /// <summary>
        /// The icon or secondary key given with the text, e.g. "vhome_icon.png" or "instructions".
        /// </summary>
        public string Icon { get; set; }
        public bool Alert { get; set; }
        public bool Warning { get; set; }

        public HamburgerMenuItem(string text, string icon = "")
        {
            Text = text;
            Icon = icon;
        }
    }
}
