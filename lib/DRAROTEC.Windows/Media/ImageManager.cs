using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Res = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Media.Imaging
{
    /// <summary>
    /// Reads image files and makes the images shown of the stored bytes (worker photos, task icons).
    /// </summary>
    public static class ImageManager
    {
        /// <summary>
        /// The bytes of the image file. Unless bSenzaVerifica, the bytes must decode as an image, or an
        /// ImageManagerException tells the user.
        /// </summary>
        public static byte[] GetImageBytesFromPath(string strPath, bool bSenzaVerifica)
        {
            byte[] data;
            try
            {
                data = File.ReadAllBytes(strPath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new ImageManagerException(Res.USRMSGTXT_IMG_NON_VALIDA, ex);
            }
            if (!bSenzaVerifica)
                GetThumbnail(data, 1);
            return data;
        }

        /// <summary>The image of the bytes, iSize pixels wide.</summary>
        public static ImageSource GetThumbnail(byte[] data, int iSize)
        {
            try
            {
                BitmapImage img = new BitmapImage();
                img.BeginInit();
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.DecodePixelWidth = iSize;
                img.StreamSource = new MemoryStream(data);
                img.EndInit();
                img.Freeze();
                return img;
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is FileFormatException || ex is ArgumentException)
            {
                throw new ImageManagerException(Res.USRMSGTXT_IMG_NON_VALIDA, ex);
            }
        }
    }

    public class ImageManagerException : Exception
    {
        public ImageManagerException(string strUserMessage, Exception inner)
            : base(strUserMessage, inner)
        {
            this.UserMessage = strUserMessage;
        }

        /// <summary>The text for the user; APPSTR_PLACEHOLDER_PARAM1 stands for the file.</summary>
        public string UserMessage { get; private set; }
    }
}
