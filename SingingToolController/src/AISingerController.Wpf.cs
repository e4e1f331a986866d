using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SingingTool.Controller
{
    public partial class AISingerController
    {
        private static ImageSource _blankSingerImage;

        /// <summary>
        /// The singer's picture for tracks and loading dialogs; no pictures are shipped, so every
        /// singer gets the same blank placeholder.
        /// </summary>
        public ImageSource GetSingerTrackImageNormal(string singerId)
        {
            if (_blankSingerImage == null)
            {
                var image = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4);
                image.Freeze();
                _blankSingerImage = image;
            }
            return _blankSingerImage;
        }
    }
}
