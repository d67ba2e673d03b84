/*
 * Shows dialogs over the single main window through the shared coordinator instance. _mainWin must
 * be assigned before any call, since each method reads its DataContext and, for the notice boxes,
 * its Dispatcher. The three notice boxes run on the window's UI thread through Dispatcher.Invoke
 * and drop the dialog task, so they return without waiting for the user. The yes/no and custom
 * boxes return the task for callers to await.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Smart3dStyles.Control;
using Smart3dStyles.Dialog;

namespace ModelColorTool.Public
{
    /// <summary>
    /// 包含主窗口中的对话框
    /// </summary>
    public static class MainWinMsgMethod
    {
        #region 字段
        /// <summary>
        /// 主窗口
        /// </summary>
        public static Smart3dWindow _mainWin;

        /// <summary>
        /// 对话框接口
        /// </summary>
        private static Smart3dDialogCoordinator _coordinator = Smart3dDialogCoordinator.Instance;
        #endregion

        #region 对话框
        /// <summary>
        /// 弹出关于我们对话框
        /// </summary>
        public static void ShowAboutUs()
        {
            // The returned task is not kept, and unlike the notice boxes this call is not wrapped
            // in Dispatcher.Invoke.
            _coordinator.ShowAboutUsAsync(_mainWin.DataContext);
        }

        #region 消息框
        /// <summary>
        /// 弹出消息提示框
        /// </summary>
        /// <param name="context">提示信息</param>
        public static void MsgBox(string context)
        {
            // Invoke waits only for the delegate, which starts the async dialog and returns, so a
            // background thread can call this without blocking until the dialog closes.
            _mainWin.Dispatcher.Invoke(new Action(() =>
            {
                _coordinator.MsgBoxAsync(_mainWin.DataContext, context);
            }));
        }

        /// <summary>
        /// 弹出警告提示框
        /// </summary>
        /// <param name="context">提示信息</param>
        public static void MsgWarnBox(string context)
        {
            _mainWin.Dispatcher.Invoke(new Action(() =>
            {
                _coordinator.MsgWarnBoxAsync(_mainWin.DataContext, context);
            }));
        }

        /// <summary>
        /// 弹出错误提示框
        /// </summary>
        /// <param name="context">提示信息</param>
        public static void MsgErrorBox(string context)
        {
            _mainWin.Dispatcher.Invoke(new Action(() =>
            {
                _coordinator.MsgErrorBoxAsync(_mainWin.DataContext, context);
            }));
        }

        /// <summary>
        /// 询问提示框
        /// </summary>
        /// <param name="context">提示信息</param>
        /// <returns>返回值</returns>
        public static Task<MessageDialogResult> MsgYesNoBox(string context)
        {
            // Called without Dispatcher.Invoke, unlike the boxes above; the task completes with
            // the user's choice.
            return _coordinator.MsgYesNoBoxAsync(_mainWin.DataContext, context);
        }

        /// <summary>
        /// 自定义消息框
        /// </summary>
        /// <param name="context">消息内容</param>
        /// <param name="title">消息标题</param>
        /// <param name="style">消息框类型</param>
        /// <param name="settings">消息框按键类型</param>
        public static Task<MessageDialogResult> CustomMsgBox(string context, string title, MessageDialogStyle style, MetroDialogSettings settings)
        {
            // Passes title before context, the reverse of this method's own parameter order.
            return _coordinator.CustomMsgBoxAsync(_mainWin.DataContext, title, context, style, settings);
        }
        #endregion
        #endregion
    }
}
