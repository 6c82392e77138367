using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalveVio.Mobile.Core.Extensions
{
    /// <summary>
    /// An image embedded in this assembly, by its manifest resource name (for example
    /// TalveVio.Mobile.Images.telebirrlogo.png).
    /// </summary>
    public class ImageResourceExtension : IMarkupExtension<ImageSource>
    {
        public string Source { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }
            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
