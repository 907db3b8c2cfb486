// Stand-in for DevExpress (not served here): the export options that ShortfallsForm passes.
namespace DevExpress.Export
{
    public enum ExportType
    {
        DataAware,
        WYSIWYG
    }
}

namespace DevExpress.XtraPrinting
{
    public class XlsxExportOptionsEx
    {
        public DevExpress.Export.ExportType ExportType { get; set; }
    }
}
