using ModelColorTool.ViewModel;

namespace ModelColorTool.Interface
{
    /// <summary>
    /// 三维软件对接接口
    /// </summary>
    public interface I3DApp
    {
        /// <summary>
        /// 连接三维软件
        /// </summary>
        bool Connection();

        /// <summary>
        /// 打开装配模型并加载其模型树，路径为空时使用当前活动模型
        /// </summary>
        DocViewModel LoadModel(ref string docPath, AsmLoadMode load);

        /// <summary>
        /// 按加载模式重新加载模型树
        /// </summary>
        DocViewModel ReloadModel(AsmLoadMode load);

        /// <summary>
        /// 检查当前模型是否已经激活
        /// </summary>
        bool CheckActivityModel();

        /// <summary>
        /// 重绘模型视图
        /// </summary>
        void WindowRedraw();

        /// <summary>
        /// 还原组件颜色
        /// </summary>
        void RemoveCompColor(string compName);

        /// <summary>
        /// 还原零件颜色，powerfully 时同时清除特征、实体和面的颜色
        /// </summary>
        void RemovePartColor(string docPath, bool powerfully);

        /// <summary>
        /// 更改组件颜色
        /// </summary>
        void SetCompColor(string compName, string rgbColor, string optical);

        /// <summary>
        /// 更改零件颜色
        /// </summary>
        void SetPartColor(string docPath, string rgbColor, string optical);

        /// <summary>
        /// 选中组件
        /// </summary>
        void SelectionComponent(string compName);
    }
}
