/*
 * Names the kind of document a tree node stands for.
 */
namespace ModelColorTool.ViewModel
{
    /// <summary>
    /// SolidWorks文档类型
    /// </summary>
    public enum SWDocType
    {
        AssemblyDoc,
        PartDoc,
        UnkownDoc
    }
}
