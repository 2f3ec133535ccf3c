// Stand-in for the report engine's export formats: only the one the viewer exports to.
namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        PortableDocFormat
    }
}
