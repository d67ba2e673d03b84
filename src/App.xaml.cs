using System.Windows;

namespace ModelColorTool
{
    /// <summary>
    /// 程序入口：启动主窗口
    /// </summary>
    public partial class App : Application
    {
    }
}
