/*
 * Lists the full paths of .jpg files in one directory, and converts between double and string so
 * that a WPF slider and text box can share a bound value. ImageLoad reads the directory once, in
 * its constructor, and exposes the paths through Images. DoubleValueConverter formats with
 * ToString and parses with Double.Parse, falling back to DefaultValue when either step throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;

using Autodesk.Max;

using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Drawing;

using Microsoft.Win32;



namespace Garnonex
{
    /* Load Images from Depo */
    public class ImageLoad
    {
        /* Image Holders */
        private List<string> _Images;

        /* On Constructor Process Imgaes in it */
        public ImageLoad( string bitmap_path )
        {
            // The list is created before the try, so Images is an empty list rather than null when
            // the directory cannot be read.
            _Images = new List<string>();
            try
            {
                DirectoryInfo di = new DirectoryInfo(bitmap_path);
                // GetFiles returns only top-level files, and any exception ends the scan while
                // keeping the paths already added.
                foreach (var fi in di.GetFiles())
                {
                    var file_path = fi.FullName;
                    var extension = Path.GetExtension(file_path);
                    // The match is exact and case-sensitive: "a.jpg" is kept, while "b.JPG" and
                    // "c.jpeg" are skipped.
                    if (extension == ".jpg")
                    {
                        _Images.Add( file_path );
                    }
                }
            }
            catch
            {
            }
        }

        /* Access To Image Holder */
        public List<string> Images
        {
            get
            {
                return _Images;
            }
            set
            {
                _Images = value;
            }
        }
    }

    public class NotifyPropertyChanged
    {
        public NotifyPropertyChanged()
        {
        }
    }

    /* Double converter for converting values of slider and textbox */
    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleValueConverter : IValueConverter
    {
        public object DefaultValue { get; private set; }

        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value throws here, so the catch returns DefaultValue's text, or null.
                return value.ToString();
            }
            catch (Exception)
            {
                return DefaultValue == null ? null : DefaultValue.ToString();
            }
        }

        public object ConvertBack(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            try
            {
                // This uses the current thread culture, not the culture argument: "2.5" gives 2.5,
                // while "abc" or a non-string value returns DefaultValue.
                return Double.Parse((string)value);
            }
            catch (Exception)
            {
                return DefaultValue;
            }
        }
    }
}
