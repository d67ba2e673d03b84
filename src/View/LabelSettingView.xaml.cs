/*
 * Creates the colour-label settings window and binds a SettingViewModel to it. The view model's OK
 * delegate sets DialogResult to true, which closes the dialog as accepted.
 */
using Smart3dStyles.Control;
using ModelColorTool.ViewModel;

namespace ModelColorTool.View
{
    /// <summary>
    /// 颜色标签设置窗口：保存成功后以 DialogResult 为 true 关闭，其他方式关闭则放弃修改
    /// </summary>
    public partial class LabelSettingView : Smart3dWindow
    {
        public LabelSettingView()
        {
            InitializeComponent();
            var settingViewModel = new SettingViewModel(this);
            settingViewModel.OkCloseDelegate = () => DialogResult = true;
            DataContext = settingViewModel;
        }
    }
}
