// Stand-in for Lottie.Forms (not the real library): where an animation file is looked up.
namespace Lottie.Forms
{
    public enum AnimationSource
    {
        AssetOrBundle
    }
}
