/*
 * Per-window counterpart of MainWinMsgMethod: each instance binds its dialogs to the window given
 * at construction, so a dialog can appear on a window other than the main one. Every method
 * returns the coordinator's task directly, without switching threads, so callers await it to learn
 * when the dialog closes or which button was chosen.
 */
using MahApps.Metro.Controls.Dialogs;
using System.Windows;
using System.Threading.Tasks;
using Smart3dStyles.Control;
using Smart3dStyles.Dialog;

namespace ModelColorTool.Public
{
    /// <summary>
    /// 消息通知方法
    /// </summary>
    public class MsgMethod
    {
        /// <summary>
        /// 需要弹出对应对话框的Smart3dWindow
        /// </summary>
        public Smart3dWindow _smart3dWindow;

        /// <summary>
        /// 对话框的协调器
        /// </summary>
        private Smart3dDialogCoordinator _coordinator =  Smart3dDialogCoordinator.Instance;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="smart3dWindow">对话框不同弹出位置的窗口，保证弹出消息框不会遮挡功能</param>
        public MsgMethod(Smart3dWindow smart3dWindow)
        {
            // Stored without a null check; a null window fails only later, when a dialog method
            // reads its DataContext.
            _smart3dWindow = smart3dWindow;
        }

        /// <summary>
        /// 弹出消息提示框
        /// </summary>
        /// <param name="context">提示消息</param>
        public Task<MessageDialogResult> MsgBox(string context)
        {
            return _coordinator.MsgBoxAsync(_smart3dWindow.DataContext, context);
        }

        /// <summary>
        /// 弹出警告提示框
        /// </summary>
        /// <param name="context">提示消息</param>
        public Task<MessageDialogResult> MsgWarnBox(string context)
        {
            return _coordinator.MsgWarnBoxAsync(_smart3dWindow.DataContext, context);
        }

        /// <summary>
        /// 弹出错误提示框
        /// </summary>
        /// <param name="context">提示消息</param>
        public Task<MessageDialogResult> MsgErrorBox(string context)
        {
            return _coordinator.MsgErrorBoxAsync(_smart3dWindow.DataContext, context);
        }

        /// <summary>
        /// 询问提示框
        /// </summary>
        /// <param name="context">提示消息</param>
        public Task<MessageDialogResult> MsgYesNoBox(string context)
        {
            return _coordinator.MsgYesNoBoxAsync(_smart3dWindow.DataContext, context);
        }
    }
}
