/*
 * Builds the image sources for an item's popup. It adds one URI source per image in the item's
 * details and, only when that list gives none, falls back to the local thumbnail file.
 */
using Shared.Ordering.Elements;
using Shared.ViewModels.Base;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Shared.ViewModels.Images
{
    public class ImagePopupViewModel : BasePopupViewModel
    {
        public List<ImageSource> Sources { get; set; } = new();

        public ImagePopupViewModel(Item item)
        {
            foreach (var image in item.Details.ImageList)
            {
                var source = ImageSource.FromUri(new Uri(image.FileName));

                Sources.Add(source);
            }

            // The thumbnail is used only when it exists and its link contains no "http", so a
            // remote thumbnail is never loaded as a file.
            if (Sources.Count == 0 && item.Details.ThumbnailExists && !item.Details.ThumbnailLink.Contains("http"))
            {
                Sources.Add(ImageSource.FromFile(item.Details.ThumbnailLink));
            }

        }
    }
}
