/*
 * Runs the main window. It binds a new AsmColorViewModel, registers itself in
 * MainWinMsgMethod._mainWin, and passes tree-selection and label-combo events to the view model's
 * commands. Before the selection command runs, SelectedTreeNodes is brought in line with the click
 * and the Ctrl key.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Smart3dStyles.Control;
using ModelColorTool.Public;
using ModelColorTool.ViewModel;

namespace ModelColorTool.View
{
    /// <summary>
    /// 主窗口：模型树与各项命令
    /// </summary>
    public partial class MainWindow : Smart3dWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            MainWinMsgMethod._mainWin = this;
            DataContext = new AsmColorViewModel();
        }

        private AsmColorViewModel ViewModel => (AsmColorViewModel)DataContext;

        /// <summary>
        /// 单击时选中项只有该节点，按住 Ctrl 单击时加入该节点；树被清空时不处理
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var doc = e.NewValue as DocViewModel;
            if (doc == null)
            {
                return;
            }
            // With Ctrl held, the node is appended unless it is already listed, so Ctrl-clicking a
            // node twice does not duplicate it. A plain click replaces the list with a new one
            // holding only this node.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (!ViewModel.SelectedTreeNodes.Contains(doc))
                {
                    ViewModel.SelectedTreeNodes.Add(doc);
                }
            }
            else
            {
                ViewModel.SelectedTreeNodes = new List<DocViewModel> { doc };
            }
            // The command runs after SelectedTreeNodes is updated, so its handler sees the new
            // selection.
            ViewModel.SelectedItemChangedCommand.Execute(doc);
        }

        private void LabelComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo box's DataContext is its tree row's DocViewModel, and the cast throws if
            // it is anything else.
            ViewModel.LabelChangedCommand.Execute((DocViewModel)((FrameworkElement)sender).DataContext);
        }
    }
}
