// Stand-in for Syncfusion.SfRating.XForms (not the real library): the steps a rating takes;
// Standard rates in whole items.
namespace Syncfusion.SfRating.XForms
{
    public enum Precision
    {
        Standard
    }
}
