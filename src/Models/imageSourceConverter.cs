namespace ObsaLor.Models
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    /// <summary>
    /// Builds an embedded resource name by appending the bound value to the "ObsaLor.Images."
    /// prefix.
    /// </summary>
    class imageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return ImageSource.FromResource("ObsaLor.Images."+value??"");
        }

        /// <summary>
        /// One-way only, because converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
