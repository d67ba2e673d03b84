// Stand-in for the maker's Smart3dStyles controls (Smart3dWindow, ProgressBarViewModel), which cannot be had here.
using MahApps.Metro.Controls;
using Microsoft.Practices.Prism.ViewModel;

namespace Smart3dStyles.Control
{
    /// <summary>
    /// 程序窗口基类
    /// </summary>
    public class Smart3dWindow : MetroWindow
    {
    }

    /// <summary>
    /// 进度条：Show 打开并从 0 开始，Close 关闭
    /// </summary>
    public class ProgressBarViewModel : NotificationObject
    {
        private string _title;
        private int _value;
        private int _maximum;
        private bool _isOpen;

        public string Title
        {
            get { return _title; }
            set { _title = value; RaisePropertyChanged(() => Title); }
        }

        public int Value
        {
            get { return _value; }
            set { _value = value; RaisePropertyChanged(() => Value); }
        }

        public int Maximum
        {
            get { return _maximum; }
            private set { _maximum = value; RaisePropertyChanged(() => Maximum); }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            private set { _isOpen = value; RaisePropertyChanged(() => IsOpen); }
        }

        public void Show(string title, int maximum)
        {
            Title = title;
            Maximum = maximum;
            Value = 0;
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }
    }
}
