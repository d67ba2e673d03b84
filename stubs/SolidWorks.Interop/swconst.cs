// Stand-in for SolidWorks.Interop.swconst: the constants that the tool uses.
namespace SolidWorks.Interop.swconst
{
    public enum swDocumentTypes_e
    {
        swDocPART = 1,
        swDocASSEMBLY = 2
    }

    public enum swInConfigurationOptions_e
    {
        swAllConfiguration = 2
    }
}
