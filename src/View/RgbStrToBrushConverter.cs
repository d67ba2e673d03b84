/*
 * Turns a colour string into a SolidColorBrush through DataConverAndVer.ColorStrToRgb. When that
 * rejects the value, or the value is not a string, null is returned and no brush is drawn.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ModelColorTool.Public;

namespace ModelColorTool.View
{
    /// <summary>
    /// "R,G,B" 颜色字符串转换为画刷，无法转换时无画刷
    /// </summary>
    public class RgbStrToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            byte r, g, b;
            if (DataConverAndVer.ColorStrToRgb(value as string, out r, out g, out b))
            {
                return new SolidColorBrush(Color.FromRgb(r, g, b));
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way only: binding a brush back to a string throws.
            throw new NotSupportedException();
        }
    }
}
