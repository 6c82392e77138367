// Stand-in for FFImageLoading.Svg.Forms (not the real library). The app only imports this
// namespace; its cached image for SVG sources is a CachedImage like any other here.
namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}
