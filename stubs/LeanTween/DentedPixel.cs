// Stand-in for the LeanTween plug-in's DentedPixel namespace: the files import it and use nothing
// from it (the tween calls are on the global LeanTween class).
namespace DentedPixel
{
    internal static class LeanTweenNamespace
    {
    }
}
