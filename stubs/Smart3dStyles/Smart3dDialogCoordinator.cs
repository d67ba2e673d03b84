// Stand-in for the maker's Smart3dStyles dialog coordinator, which cannot be had here: plain WPF message boxes.
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls.Dialogs;

namespace Smart3dStyles.Dialog
{
    /// <summary>
    /// 对话框协调器：在 DataContext 为 context 的已打开窗口上弹出消息框
    /// </summary>
    public class Smart3dDialogCoordinator
    {
        public static readonly Smart3dDialogCoordinator Instance = new Smart3dDialogCoordinator();

        public Task<MessageDialogResult> MsgBoxAsync(object context, string message)
        {
            return Show(context, "提示", message, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public Task<MessageDialogResult> MsgWarnBoxAsync(object context, string message)
        {
            return Show(context, "警告", message, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public Task<MessageDialogResult> MsgErrorBoxAsync(object context, string message)
        {
            return Show(context, "错误", message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public Task<MessageDialogResult> MsgYesNoBoxAsync(object context, string message)
        {
            return Show(context, "询问", message, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// 两个按键时以“是”“否”询问，并在文字中说明各自对应的按键
        /// </summary>
        public Task<MessageDialogResult> CustomMsgBoxAsync(object context, string title, string message, MessageDialogStyle style, MetroDialogSettings settings)
        {
            if (style == MessageDialogStyle.AffirmativeAndNegative)
            {
                message += "\r\n\r\n是：" + settings.AffirmativeButtonText + "    否：" + settings.NegativeButtonText;
                return Show(context, title, message, MessageBoxButton.YesNo, MessageBoxImage.Question);
            }
            return Show(context, title, message, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 显示程序名称与版本
        /// </summary>
        public Task<MessageDialogResult> ShowAboutUsAsync(object context)
        {
            AssemblyName name = Assembly.GetEntryAssembly().GetName();
            return Show(context, "关于", name.Name + "\r\n版本：" + name.Version, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private static Task<MessageDialogResult> Show(object context, string title, string message, MessageBoxButton button, MessageBoxImage image)
        {
            Window owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == context);
            MessageBoxResult result = owner == null
                ? MessageBox.Show(message, title, button, image)
                : MessageBox.Show(owner, message, title, button, image);
            return Task.FromResult(result == MessageBoxResult.No ? MessageDialogResult.Negative : MessageDialogResult.Affirmative);
        }
    }
}
