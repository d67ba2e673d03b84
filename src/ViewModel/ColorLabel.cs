/*
 * Holds one color label for binding: a caption, a color stored as comma-separated red, green and
 * blue text, and an optics choice, each raising change notification when set.
 */
using System;
using System.Collections.Generic;

using Microsoft.Practices.Prism.ViewModel;
using ModelColorTool.Public;

namespace ModelColorTool.ViewModel
{
    /// <summary>
    /// Marked serializable because the settings view model writes the whole label list to the
    /// configuration file.
    /// </summary>
    [Serializable]
    public class ColorLabel : NotificationObject
    {
        private string caption;
        private string rgbColor;
        private string optics;

        public ColorLabel()
        {
            // Default color in the same "r,g,b" decimal form that the color editor writes back.
            rgbColor = "202,209,238";
            optics = AppConst.DEFAULT;
            OpticsList = new List<string>() { AppConst.DEFAULT, AppConst.DARK, AppConst.BRIGHT, AppConst.STANDARD, AppConst.TRANSPARENT };
        }

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                RaisePropertyChanged("Caption");
            }
        }

        public string RgbColor
        {
            get { return rgbColor; }
            set
            {
                rgbColor = value;
                RaisePropertyChanged("RgbColor");
            }
        }

        public string Optics
        {
            get { return optics; }
            set
            {
                optics = value;
                RaisePropertyChanged("Optics");
            }
        }

        public List<string> OpticsList { get; set; }
    }
}
