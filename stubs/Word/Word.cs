// Stand-in for Microsoft Word's interop (Word is a host program that cannot start here): only the
// interfaces and enumerations HarvestWordExporterRus uses are declared, so that it compiles. Nothing
// implements them; on Windows the real Office interop takes their place.
namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Each enumeration here has one member, whose numeric value is therefore 0, while Word's own
    /// values differ (wdFormatXMLDocument is 12, wdPrintView 3, the other three 1), so a member
    /// stored or cast as a number does not match Word.
    /// </summary>
    public enum WdSaveFormat
    {
        wdFormatXMLDocument,
    }

    public enum WdViewType
    {
        wdPrintView,
    }

    public enum WdHeaderFooterIndex
    {
        wdHeaderFooterPrimary,
    }

    public enum WdCellVerticalAlignment
    {
        wdCellAlignVerticalCenter,
    }

    public enum WdParagraphAlignment
    {
        wdAlignParagraphCenter,
    }

    public interface Application
    {
        Documents Documents { get; }

        Selection Selection { get; }

        bool ScreenUpdating { get; set; }

        bool Visible { get; set; }

        void Quit(object SaveChanges);
    }

    public interface Documents
    {
        Document Open(string FileName, bool ReadOnly);
    }

    public interface Document
    {
        Window ActiveWindow { get; }

        Sections Sections { get; }

        Tables Tables { get; }

        void SaveAs(string FileName, WdSaveFormat FileFormat);

        Range Range(int Start, int End);
    }

    public interface Window
    {
        View View { get; }
    }

    public interface View
    {
        WdViewType Type { get; set; }
    }

    public interface Sections
    {
        Section this[int Index] { get; }
    }

    public interface Section
    {
        HeadersFooters Headers { get; }
    }

    public interface HeadersFooters
    {
        HeaderFooter this[WdHeaderFooterIndex Index] { get; }
    }

    public interface HeaderFooter
    {
        Range Range { get; }
    }

    public interface Tables
    {
        Table this[int Index] { get; }
    }

    public interface Table
    {
        Rows Rows { get; }

        Cell Cell(int Row, int Column);
    }

    public interface Rows
    {
        int Count { get; }

        Row this[int Index] { get; }

        Row Add(ref object BeforeRow);
    }

    public interface Row
    {
        Cells Cells { get; }

        void Select();
    }

    public interface Cells
    {
        Cell this[int Index] { get; }

        void Merge();
    }

    public interface Cell
    {
        Range Range { get; }

        WdCellVerticalAlignment VerticalAlignment { get; set; }
    }

    public interface Range
    {
        string Text { get; set; }

        int Start { get; }

        int End { get; }

        Font Font { get; }

        ParagraphFormat ParagraphFormat { get; }

        void Select();
    }

    public interface Font
    {
        string Name { get; set; }

        float Size { get; set; }
    }

    public interface ParagraphFormat
    {
        WdParagraphAlignment Alignment { get; set; }
    }

    public interface Selection
    {
        Cells Cells { get; }

        void InsertRowsBelow();
    }
}
