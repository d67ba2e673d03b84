/*
 * Holds shared UI state created once by the static constructor, before the first access to any
 * field: a color dialog, a progress bar model and the color label list. The list is loaded from
 * the binary config file and falls back to two built-in labels when the file is missing or cannot
 * be read as the expected collection.
 */
using System.Collections.ObjectModel;
using ModelColorTool.ViewModel;
using Smart3dStyles.Control;

namespace ModelColorTool.Public
{
    /// <summary>
    /// 全局变量
    /// </summary>
    public static class GlobalVar
    {
        #region 字段
        /// <summary>
        /// 颜色对话框
        /// </summary>
        public static System.Windows.Forms.ColorDialog _colorDialog;

        /// <summary>
        /// 进度条
        /// </summary>
        public static ProgressBarViewModel _progressBar;

        /// <summary>
        /// 颜色标签
        /// </summary>
        public static ObservableCollection<ColorLabel> _colorLabels;

        /// <summary>
        /// 节点属性名称
        /// </summary>
        public static ObservableCollection<string> _propNams;
        #endregion
        /// <summary>
        /// 初始化全局变量
        /// </summary>
        static GlobalVar()
        {
            _colorDialog = new System.Windows.Forms.ColorDialog();
            _progressBar = new ProgressBarViewModel();

            _colorLabels = new ObservableCollection<ColorLabel>();
            _propNams = new ObservableCollection<string>();

            // isInit becomes true only if both the load and the cast succeed; a thrown error
            // leaves the empty collection created above in place for the defaults below.
            bool isInit = false;

            if (System.IO.File.Exists(AppConst.COLORLABELCONFIG))
            {
                try
                {
                    _colorLabels = (ObservableCollection<ColorLabel>)AppMethod.DeSerialize(AppConst.COLORLABELCONFIG);
                    isInit = true;
                }
                catch
                {
                    isInit = false;
                }
            }

            if (!isInit)
            {
                // Defaults use the "R,G,B" form that ColorStrToRgb parses, and AppConst's text
                // labels for Optics.
                ColorLabel colorLabel1 = new ColorLabel()
                {
                    Caption = "钣金件",
                    RgbColor = "110,110,192",
                    Optics = AppConst.DARK
                };
                ColorLabel colorLabel2 = new ColorLabel()
                {
                    Caption = "外购件",
                    RgbColor = "110,192,110",
                    Optics = AppConst.TRANSPARENT
                };
                _colorLabels.Add(colorLabel1);
                _colorLabels.Add(colorLabel2);
            }
        }
    }
}
