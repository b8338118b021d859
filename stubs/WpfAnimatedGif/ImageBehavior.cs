// Stand-in for the WpfAnimatedGif library (not served by any registry here): it shows the
// given image in the Image control without playing its frames.
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static void SetAnimatedSource(Image image, ImageSource value)
        {
            image.Source = value;
        }
    }
}
