// Stand-in for Xamarin.Forms.Skeleton (not the real library): {sk:DefaultAnimation Source=Beat}.
using System;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.Skeleton
{
    public class DefaultAnimationExtension : IMarkupExtension<BaseAnimation>
    {
        public AnimationTypes Source { get; set; }

        public BaseAnimation ProvideValue(IServiceProvider serviceProvider)
        {
            switch (Source)
            {
                case AnimationTypes.Beat:
                    return new BeatAnimation();
                // Every animation type except Beat throws in this stub; the library builds an
                // animation for each of its types.
                default:
                    throw new ArgumentOutOfRangeException(nameof(Source), Source, null);
            }
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
