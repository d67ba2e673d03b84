namespace ModelColorTool.Interface
{
    /// <summary>
    /// 装配体加载模式
    /// </summary>
    public enum AsmLoadMode
    {
        /// <summary>
        /// 按组件
        /// </summary>
        Component,

        /// <summary>
        /// 按引用文件
        /// </summary>
        Document
    }
}
