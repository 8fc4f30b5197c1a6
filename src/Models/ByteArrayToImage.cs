/*
 * One-way binding converter that turns a byte array into an image source backed by an in-memory
 * stream.
 */
namespace ObsaLor.Models

{
    using System;
    using System.Globalization;
    using System.IO;
    using Xamarin.Forms;

    class ByteArrayToImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource yanit = null;
            try
            {
                if (value == null)
                {
                    return null;
                }

                // If the value is not a byte array, this cast throws. The empty catch swallows the
                // exception and null is returned.
                byte[] imageData = (byte[])value;
                // The factory opens a new stream over the same array on every call, so the image
                // can be read more than once.
                yanit = ImageSource.FromStream(() => {
                    var stream = new MemoryStream(imageData);
                    stream.Position = 0;
                    return stream;
                });
            }
            catch (Exception)
            {

            }
            return yanit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
