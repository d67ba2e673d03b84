// Stand-in for the maker's SolidWorks helpers (MD_SW_ConnectSW, MD_SW_ExMethod), which cannot be had here.
using SolidWorks.Interop.sldworks;

namespace MD_SW_ConnectSW
{
    /// <summary>
    /// 与运行中的 SolidWorks 的连接
    /// </summary>
    public static class ConnectSW
    {
        /// <summary>
        /// 本进程唯一的 SolidWorks
        /// </summary>
        public static SldWorks iSwApp { get; } = new SldWorks();
    }
}

namespace MD_SW_ExMethod
{
    /// <summary>
    /// SolidWorks 辅助方法
    /// </summary>
    public static class SW_ExMethod
    {
        /// <summary>
        /// 打开文档；文件不存在时返回 null
        /// </summary>
        public static ModelDoc2 MD_SW_OpenDoc(SldWorks swApp, string path)
        {
            return swApp.OpenDoc(path);
        }
    }
}
