/*
 * Zooms and pans its Content by setting Content.Scale and Content.TranslationX and TranslationY,
 * with the anchor moved to the top-left corner so scale and translation share one origin. A pinch
 * rescales around the fingers; a pan works only while zoomed and is measured from the translation
 * at its start. Both end in moveTo, which clamps the offset so the scaled content keeps covering
 * the container.
 */
using System;
using Xamarin.Forms;

namespace Shared.Controls.Containers
{
    /// <summary>
    /// Holds a view (a picture) that can be pinched to zoom, from 1 to 4 times, and dragged about
    /// while zoomed; it never leaves the container's edges.
    /// </summary>
    public class PinchPanContainer : ContentView
    {
        private double startScale = 1;
        /// <summary>
        /// Translation at pan start; TotalX and TotalY are cumulative since then, so they are added
        /// to these and not to the current translation.
        /// </summary>
        private double startX;
        private double startY;

        public PinchPanContainer()
        {
            IsClippedToBounds = true;

            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += onPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += onPanUpdated;
            GestureRecognizers.Add(pan);
        }

        private void onPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
            {
                return;
            }
            if (e.Status == GestureStatus.Started)
            {
                startScale = Content.Scale;
                // With the anchor at the corner, content point p shows at p * Scale + Translation,
                // the relation the running branch inverts.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // e.Scale is the change since the previous update, so it multiplies the current
                // scale; the result is clamped to between 1 and 4.
                double scale = Math.Max(1, Math.Min(4, Content.Scale * e.Scale));
                // Keeps the point under the fingers (ScaleOrigin) where it is while the scale
                // changes.
                double originX = e.ScaleOrigin.X * Width;
                double originY = e.ScaleOrigin.Y * Height;
                // Example: Width 200 and ScaleOrigin.X 0.5 give originX 100; at Scale 1 and
                // TranslationX 0, contentX is 100; growing to Scale 2 sets TranslationX to 100 -
                // 200 = -100, so content point 100 still shows at 100.
                double contentX = (originX - Content.TranslationX) / Content.Scale;
                double contentY = (originY - Content.TranslationY) / Content.Scale;
                Content.Scale = scale;
                moveTo(originX - contentX * scale, originY - contentY * scale);
            }
        }

        private void onPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (Content == null || Content.Scale <= 1)
            {
                return;
            }
            if (e.StatusType == GestureStatus.Started)
            {
                startX = Content.TranslationX;
                startY = Content.TranslationY;
            }
            else if (e.StatusType == GestureStatus.Running)
            {
                moveTo(startX + e.TotalX, startY + e.TotalY);
            }
        }

        private void moveTo(double x, double y)
        {
            // minX is zero or below when the scaled content is at least as wide as the container,
            // and the offset is kept between minX and 0; for example a 300-wide container with
            // 300-wide content at scale 2 allows -300 to 0.
            double minX = Width - Content.Width * Content.Scale;
            double minY = Height - Content.Height * Content.Scale;
            Content.TranslationX = Math.Min(0, Math.Max(minX, x));
            Content.TranslationY = Math.Min(0, Math.Max(minY, y));
        }
    }
}
