// Stand-in for Xamarin.Essentials.DisplayInfo (not the real package): the display's size in
// pixels, its density and orientation.
namespace Xamarin.Essentials
{
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            this.Width = width;
            this.Height = height;
            this.Density = density;
            this.Orientation = orientation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }
}
