// Stand-in for MahApps.Metro's MetroWindow and dialog types, which are not served here.
using System.Windows;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// 窗口基类：此处为普通 WPF 窗口
    /// </summary>
    public class MetroWindow : Window
    {
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// 对话框的回答
    /// </summary>
    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    /// <summary>
    /// 对话框的按键组合
    /// </summary>
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    /// <summary>
    /// 对话框按键的文字
    /// </summary>
    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; }

        public string NegativeButtonText { get; set; }
    }
}
