// Stand-in for Microsoft Word's object model: each document is in-memory text with fields, tables
// and shapes, with no layout or rendering. It is used because Office cannot run on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
    public interface _IMsoDispObj
    {
    }

    public class CustomXMLPart
    {
        internal List<CustomXMLPart> m_listOwner;

        public string Id { get; } = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        public string XML { get; internal set; }

        public void Delete() => m_listOwner.Remove(this);
    }

    public class CustomXMLParts : _CustomXMLParts
    {
        private readonly List<CustomXMLPart> m_listParts = new List<CustomXMLPart>();

        public int Count => m_listParts.Count;

        public CustomXMLPart Add(string XML = "", object SchemaCollection = null)
        {
            try
            {
                if (!string.IsNullOrEmpty(XML))
                {
                    new XmlDocument().LoadXml(XML);
                }
            }
            catch (XmlException ex)
            {
                throw Microsoft.Office.Interop.Word.ComError.Create("The XML is not well-formed: " + ex.Message);
            }
            var oPart = new CustomXMLPart { m_listOwner = m_listParts, XML = XML ?? "" };
            m_listParts.Add(oPart);
            return oPart;
        }

        public CustomXMLPart SelectByID(string Id) => m_listParts.FirstOrDefault(p => string.Equals(p.Id, Id, StringComparison.OrdinalIgnoreCase));

        public IEnumerator GetEnumerator() => m_listParts.ToList().GetEnumerator();
    }

    // Custom document properties; adding a name that exists adds a second entry.
    public class DocumentPropertyCollection : DocumentProperties
    {
        private readonly List<DocumentProperty> m_listItems = new List<DocumentProperty>();

        public int Count => m_listItems.Count;

        /// <summary>
        /// Type, LinkToContent and LinkSource are ignored and Value is stored as passed, whereas
        /// Office uses Type to set the property's type and converts the value to it.
        /// </summary>
        public DocumentProperty Add(string Name, bool LinkToContent, MsoDocProperties Type = MsoDocProperties.msoPropertyTypeString, object Value = null, object LinkSource = null)
        {
            var oItem = new DocumentPropertyItem { m_listOwner = m_listItems, Name = Name, Value = Value };
            m_listItems.Add(oItem);
            return oItem;
        }

        public IEnumerator GetEnumerator() => m_listItems.ToList().GetEnumerator();
    }

    public class DocumentPropertyItem : DocumentProperty
    {
        internal List<DocumentProperty> m_listOwner;

        public string Name { get; set; }
        public object Value { get; set; }

        public void Delete() => m_listOwner.Remove(this);
    }
}

namespace Microsoft.Office.Interop.Word
{
    public enum WdColor
    {
        wdColorAutomatic = -16777216,
        wdColorBlack = 0
    }

    public enum WdFieldType
    {
        wdFieldEmpty = -1,
        wdFieldPage = 33,
        wdFieldExpression = 34
    }

    public enum WdInformation
    {
        wdFirstCharacterLineNumber = 10
    }

    internal static class ComError
    {
        internal static COMException Create(string Message) => new COMException(Message, unchecked((int)0x80004005));
    }

    // A 1-based, enumerable list; live collections override Items to take them afresh.
    public abstract class OfficeCollection<T> : IEnumerable
    {
        private readonly List<T> m_listItems;

        internal OfficeCollection(IEnumerable<T> Items = null)
        {
            m_listItems = Items?.ToList();
        }

        internal virtual List<T> Items() => m_listItems;

        public int Count => Items().Count;
        public T First => this[1];
        public T Last => this[Count];

        public T this[int Index]
        {
            get
            {
                List<T> listItems = Items();
                if (Index < 1 || Index > listItems.Count)
                {
                    throw ComError.Create("No such member of the collection.");
                }
                return listItems[Index - 1];
            }
        }

        public IEnumerator GetEnumerator() => Items().GetEnumerator();
    }

    // A [Start, End) span of a document's text that follows its edits.
    internal class TextSpan
    {
        internal int m_iStart;
        internal int m_iEnd;

        internal TextSpan(int Start, int End)
        {
            m_iStart = Start;
            m_iEnd = End;
        }

        // [Start, End) became Length characters. TakesInsertion: an insertion at this span's own
        // start goes inside it (the field whose result is written, a table's first cell).
        internal void Move(int Start, int End, int Length, bool TakesInsertion)
        {
            int iDelta = Length - (End - Start);
            if (Start == End && m_iStart == Start && TakesInsertion)
            {
                m_iEnd += Length;
                return;
            }
            if (m_iStart > Start || (m_iStart == Start && Start == End))
            {
                m_iStart = m_iStart >= End ? m_iStart + iDelta : Start + Length;
            }
            if (m_iEnd > Start)
            {
                m_iEnd = m_iEnd >= End ? m_iEnd + iDelta : Start + Length;
            }
            m_iEnd = Math.Max(m_iEnd, m_iStart);
        }
    }

    public class Application
    {
        private Window m_oActiveWindow;

        public Application()
        {
            Documents = new Documents(this);
        }

        public Documents Documents { get; }
        /// <summary>
        /// Always reports 16.0, whereas Word reports the version that is actually running.
        /// </summary>
        public string Version => "16.0";
        /// <summary>
        /// This is only a flag, because nothing is drawn here; in Word, setting it to false stops
        /// the screen from redrawing.
        /// </summary>
        public bool ScreenUpdating { get; set; } = true;
        public Window ActiveWindow => m_oActiveWindow ?? throw ComError.Create("No document is open.");
        public Document ActiveDocument => ActiveWindow.Document;
        public Selection Selection => ActiveWindow.Selection;

        internal void SetActiveWindow(Window Window) => m_oActiveWindow = Window;

        internal void OnClosed(Document Document)
        {
            Documents.m_listDocuments.Remove(Document);
            if (m_oActiveWindow == Document.ActiveWindow)
            {
                m_oActiveWindow = Documents.m_listDocuments.LastOrDefault()?.ActiveWindow;
            }
        }
    }

    public class Documents : OfficeCollection<Document>
    {
        private readonly Application m_oApplication;
        internal readonly List<Document> m_listDocuments = new List<Document>();
        private int m_iNextNumber = 1;

        internal Documents(Application Application)
        {
            m_oApplication = Application;
        }

        internal override List<Document> Items() => m_listDocuments.ToList();

        public Document Add() => Register(new Document(m_oApplication, "Document" + m_iNextNumber++, null, ""));

        // Reads the file's text; its line breaks become paragraph marks.
        public Document Open(object FileName)
        {
            // Any file is taken as plain text whatever its format, unlike Word, which opens
            // document formats such as .docx.
            string sPath = FileName as string;
            if (string.IsNullOrEmpty(sPath) || !File.Exists(sPath))
            {
                throw ComError.Create("File not found: " + sPath);
            }
            sPath = Path.GetFullPath(sPath);
            string sText = File.ReadAllText(sPath).Replace("\r\n", "\r").Replace('\n', '\r');
            return Register(new Document(m_oApplication, Path.GetFileName(sPath), sPath, sText));
        }

        private Document Register(Document Document)
        {
            m_listDocuments.Add(Document);
            Document.Activate();
            return Document;
        }
    }

    public interface _Document
    {
        void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null);
    }

    public class Document : _Document, IPersistFile
    {
        private readonly Application m_oApplication;
        private readonly CustomXMLParts m_oCustomXMLParts = new CustomXMLParts();
        private readonly DocumentPropertyCollection m_oProperties = new DocumentPropertyCollection();
        private readonly string m_sPath;
        internal readonly List<Field> m_listFields = new List<Field>();
        internal readonly List<Table> m_listTables = new List<Table>();
        internal string m_sText;

        internal Document(Application Application, string Name, string Path, string Text)
        {
            m_oApplication = Application;
            this.Name = Name;
            m_sPath = Path;
            m_sText = Text;
            ActiveWindow = new Window(Application, this);
        }

        public string Name { get; }
        public string FullName => m_sPath ?? Name;
        public Range Content => Range();
        public Fields Fields => new Fields(this, null);
        public Tables Tables => new Tables(this, null);
        public Shapes Shapes { get; } = new Shapes();
        public _CustomXMLParts CustomXMLParts => m_oCustomXMLParts;
        public dynamic CustomDocumentProperties => m_oProperties;
        public Window ActiveWindow { get; }

        public Range Range(int Start = 0, int End = -1) => new Range(this, Start, End == -1 ? m_sText.Length : End);

        public void Activate() => ActiveWindow.Activate();

        public void Save()
        {
            if (m_sPath == null)
            {
                throw ComError.Create("The document has never been saved.");
            }
            // Only the plain text is written, so fields, tables, shapes, properties and custom XML
            // parts are lost; Word saves all of them in the document's format.
            File.WriteAllText(m_sPath, m_sText);
        }

        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            // Only a bool true saves here, and nothing ever prompts. Word takes a WdSaveOptions
            // value such as wdSaveChanges, which is not a bool and so does not save here, and with
            // no argument Word asks the user about unsaved changes.
            if (SaveChanges is bool && (bool)SaveChanges)
            {
                Save();
            }
            m_oApplication.OnClosed(this);
        }

        internal void CheckSpan(int Start, int End)
        {
            if (Start < 0 || End < Start || End > m_sText.Length)
            {
                throw ComError.Create($"Value out of range: {Start}..{End} in a text of {m_sText.Length}.");
            }
        }

        // Replaces [Start, End) by Text and moves the tracked spans; Owner: the field whose result it is.
        internal void Edit(int Start, int End, string Text, Field Owner)
        {
            CheckSpan(Start, End);
            m_sText = m_sText.Substring(0, Start) + Text + m_sText.Substring(End);
            m_listFields.ForEach(f => f.m_oSpan.Move(Start, End, Text.Length, f == Owner));
            m_listTables.ForEach(t => t.m_oSpan.Move(Start, End, Text.Length, true));
            ActiveWindow.Selection.m_oSpan.Move(Start, End, Text.Length, false);
            List<Field> listFields = m_listFields.OrderBy(f => f.m_oSpan.m_iStart).ToList();
            m_listFields.Clear();
            m_listFields.AddRange(listFields);
        }

        void IPersistFile.Save(string pszFileName, bool fRemember) => File.WriteAllText(pszFileName, m_sText);
        /// <summary>
        /// Only Save is implemented here and the other members throw, whereas on a Word document
        /// these calls work.
        /// </summary>
        void IPersistFile.GetClassID(out Guid pClassID) => throw new NotImplementedException();
        int IPersistFile.IsDirty() => throw new NotImplementedException();
        void IPersistFile.Load(string pszFileName, int dwMode) => throw new NotImplementedException();
        void IPersistFile.SaveCompleted(string pszFileName) => throw new NotImplementedException();
        void IPersistFile.GetCurFile(out string ppszFileName) => throw new NotImplementedException();
    }

    public class Window
    {
        private static int s_iNextHwnd = 0x10010;
        private readonly Application m_oApplication;

        internal Window(Application Application, Document Document)
        {
            m_oApplication = Application;
            this.Document = Document;
            Selection = new Selection(Document);
            // This is a counter value, not a window handle as in Word, so no native window exists
            // for it.
            Hwnd = s_iNextHwnd += 0x10;
        }

        public int Hwnd { get; }
        public Document Document { get; }
        public Selection Selection { get; }

        public void Activate() => m_oApplication.SetActiveWindow(this);
    }

    public class Selection
    {
        private readonly Document m_oDocument;
        internal readonly TextSpan m_oSpan = new TextSpan(0, 0);

        internal Selection(Document Document)
        {
            m_oDocument = Document;
        }

        public int Start => m_oSpan.m_iStart;
        public int End => m_oSpan.m_iEnd;
        public Range Range => new Range(m_oDocument, Start, End);

        // Values outside the text are clamped to it.
        public void SetRange(int Start, int End)
        {
            int iLength = m_oDocument.m_sText.Length;
            m_oSpan.m_iStart = Math.Max(0, Math.Min(Start, iLength));
            m_oSpan.m_iEnd = Math.Max(m_oSpan.m_iStart, Math.Min(End, iLength));
        }

        public void TypeText(string Text)
        {
            int iStart = Start;
            Text = Text ?? "";
            m_oDocument.Edit(iStart, End, Text, null);
            m_oSpan.m_iStart = m_oSpan.m_iEnd = iStart + Text.Length;
        }
    }

    public class Font
    {
        public WdColor Color { get; set; } = WdColor.wdColorAutomatic;
        public float Size { get; set; } = 11;
        public int Bold { get; set; }
    }

    public class ParagraphFormat
    {
        public float SpaceBefore { get; set; }
        public float SpaceAfter { get; set; }
        public int SpaceBeforeAuto { get; set; }
        public int SpaceAfterAuto { get; set; }
    }

    public class RangeInformation
    {
        internal Range m_oRange;

        public object this[WdInformation Type]
        {
            get
            {
                // Only the first-character line number is answered here, and any other type
                // throws, whereas Word answers the other types too.
                if (Type != WdInformation.wdFirstCharacterLineNumber)
                {
                    throw ComError.Create("Not available: " + Type);
                }
                // Counts the paragraph marks before the range's start, so a paragraph that wraps
                // onto several lines still counts once; Word takes the line number from the page
                // layout.
                return 1 + m_oRange.Parent.m_sText.Substring(0, m_oRange.Start).Count(c => c == '\r');
            }
        }
    }

    public class Range
    {
        private readonly Document m_oDocument;
        private readonly TextSpan m_oSpan;
        private readonly Field m_oField;
        private readonly bool m_bCode;
        private Font m_oFont;
        private ParagraphFormat m_oParagraphFormat;

        internal Range(Document Document, int Start, int End)
        {
            Document.CheckSpan(Start, End);
            m_oDocument = Document;
            m_oSpan = new TextSpan(Start, End);
        }

        // A field's Result (sharing the field's span, so it follows the field) or its Code.
        internal Range(Field Field, bool Code)
        {
            m_oDocument = Field.m_oDocument;
            m_oField = Field;
            m_bCode = Code;
            m_oSpan = Code ? new TextSpan(Field.m_oSpan.m_iStart, Field.m_oSpan.m_iStart) : Field.m_oSpan;
        }

        public int Start => m_oSpan.m_iStart;
        public int End => m_oSpan.m_iEnd;
        public Document Parent => m_oDocument;
        public Fields Fields => new Fields(m_oDocument, this);
        public Tables Tables => new Tables(m_oDocument, this);
        public Words Words => new Words(Pieces(Split(m_oDocument.m_sText, false)));
        public Sentences Sentences => new Sentences(Pieces(Split(m_oDocument.m_sText, true)));
        /// <summary>
        /// These give at most the one column and row of the cell at the range's start, with only
        /// Index set, whereas Word gives every column and row that the range covers.
        /// </summary>
        public Columns Columns => new Columns(CellAtStart(out int iRow, out int iColumn) ? new Column[] { new TableColumn { Index = iColumn } } : new Column[0]);
        public Rows Rows => new Rows(CellAtStart(out int iRow, out int iColumn) ? new[] { new Row { Index = iRow } } : new Row[0]);
        public RangeInformation Information => new RangeInformation { m_oRange = this };
        /// <summary>
        /// A Range that is not a field's result gets its own new Font and ParagraphFormat.
        /// Formatting set through one Range is therefore not seen through another Range over the
        /// same text, and it never changes the text, whereas in Word formatting belongs to the text
        /// itself.
        /// </summary>
        public Font Font => IsResult ? m_oField.m_oFont : m_oFont ?? (m_oFont = new Font());
        public ParagraphFormat ParagraphFormat => IsResult ? m_oField.m_oParagraphFormat : m_oParagraphFormat ?? (m_oParagraphFormat = new ParagraphFormat());

        private bool IsResult => m_oField != null && !m_bCode;

        public string Text
        {
            get
            {
                return m_bCode ? m_oField.m_sCode : m_oDocument.m_sText.Substring(Start, End - Start);
            }
            set
            {
                value = value ?? "";
                if (m_bCode)
                {
                    m_oField.m_sCode = value;
                    return;
                }
                int iStart = Start;
                m_oDocument.Edit(iStart, End, value, m_oField);
                if (m_oField == null)
                {
                    m_oSpan.m_iStart = iStart;
                    m_oSpan.m_iEnd = iStart + value.Length;
                }
            }
        }

        public bool InRange(Range Range) => Range != null && Range.m_oDocument == m_oDocument && Range.Start <= Start && End <= Range.End;

        internal bool Holds(TextSpan Span) => Start < End && Start <= Span.m_iStart && Span.m_iEnd <= End;

        internal bool Overlaps(TextSpan Span) => Start == End ? Span.m_iStart <= Start && Start < Span.m_iEnd : Span.m_iStart < End && Start < Span.m_iEnd;

        // The pieces overlapping this range; a collapsed range gets the piece around it.
        private IEnumerable<Range> Pieces(List<TextSpan> listSpans)
        {
            List<TextSpan> listHit = listSpans.Where(Overlaps).ToList();
            if (listHit.Count == 0 && Start == End)
            {
                listHit = listSpans.Where(s => s.m_iEnd == Start).ToList();
            }
            return listHit.Select(s => new Range(m_oDocument, s.m_iStart, s.m_iEnd));
        }

        private static bool IsSpace(char c) => c != '\r' && char.IsWhiteSpace(c);
        private static bool IsMark(char c) => c == '\r' || c == '\a';

        // Words: non-spaces plus trailing spaces, or a lone '\r' or '\a'. Sentences: up to '.', '!'
        // or '?' before a space, plus the spaces, or up to and including a '\r' or a cell's '\a'.
        private static List<TextSpan> Split(string Text, bool Sentences)
        {
            // Punctuation stays attached to its word here, whereas Word counts most punctuation
            // marks as words of their own.
            var listSpans = new List<TextSpan>();
            int i = 0;
            while (i < Text.Length)
            {
                int iStart = i;
                while (i < Text.Length && !IsMark(Text[i]) && (Sentences || !IsSpace(Text[i])))
                {
                    char c = Text[i++];
                    if (Sentences && (c == '.' || c == '!' || c == '?') && (i == Text.Length || IsSpace(Text[i])))
                    {
                        break;
                    }
                }
                if (i < Text.Length && IsMark(Text[i]) && (Sentences || i == iStart))
                {
                    i++;
                }
                else
                {
                    while (i < Text.Length && IsSpace(Text[i]))
                    {
                        i++;
                    }
                }
                listSpans.Add(new TextSpan(iStart, i));
            }
            return listSpans;
        }

        private bool CellAtStart(out int Row, out int Column)
        {
            Row = Column = 0;
            Table oTable = m_oDocument.m_listTables.FirstOrDefault(t => t.m_oSpan.m_iStart <= Start && Start < t.m_oSpan.m_iEnd);
            return oTable != null && oTable.FindCell(Start, out Row, out Column);
        }
    }

    public class Field
    {
        internal readonly Document m_oDocument;
        internal readonly TextSpan m_oSpan;
        internal readonly Font m_oFont = new Font();
        internal readonly ParagraphFormat m_oParagraphFormat = new ParagraphFormat();
        internal string m_sCode;

        internal Field(Document Document, int Start, WdFieldType Type, string Code)
        {
            m_oDocument = Document;
            m_oSpan = new TextSpan(Start, Start);
            this.Type = Type;
            m_sCode = Code;
        }

        public Range Code => new Range(this, true);
        public Range Result => new Range(this, false);
        public WdFieldType Type { get; }
        public bool Locked { get; set; }

        public Field Previous
        {
            get
            {
                int iIndex = m_oDocument.m_listFields.IndexOf(this);
                return iIndex > 0 ? m_oDocument.m_listFields[iIndex - 1] : null;
            }
        }

        public void Delete()
        {
            if (m_oDocument.m_listFields.Remove(this))
            {
                m_oDocument.Edit(m_oSpan.m_iStart, m_oSpan.m_iEnd, "", this);
            }
        }
    }

    public class Fields : OfficeCollection<Field>
    {
        private readonly Document m_oDocument;
        private readonly Range m_oRange;

        internal Fields(Document Document, Range Range)
        {
            m_oDocument = Document;
            m_oRange = Range;
        }

        internal override List<Field> Items() => m_oDocument.m_listFields.Where(f => m_oRange == null || m_oRange.Holds(f.m_oSpan)).ToList();

        // Replaces the range's text by a new field with an empty result.
        public Field Add(Range Range, WdFieldType Type = WdFieldType.wdFieldEmpty, object Text = null, object PreserveFormatting = null)
        {
            if (Range?.Parent != m_oDocument)
            {
                throw ComError.Create("The range is not in this document.");
            }
            string sText = Text as string;
            string sCode = Type == WdFieldType.wdFieldExpression ? "= " + sText : sText ?? (Type == WdFieldType.wdFieldPage ? "PAGE" : "");
            int iStart = Range.Start;
            Range.Text = "";
            // The new field's result stays empty until text is written into it, whereas Word
            // updates a new field at once, so that a PAGE field shows the page number.
            var oField = new Field(m_oDocument, iStart, Type, sCode);
            int iIndex = m_oDocument.m_listFields.FindIndex(f => f.m_oSpan.m_iStart >= iStart);
            m_oDocument.m_listFields.Insert(iIndex < 0 ? m_oDocument.m_listFields.Count : iIndex, oField);
            return oField;
        }
    }

    // A table's text: per row, each cell's text followed by '\a', then '\r'.
    public class Table
    {
        private readonly Document m_oDocument;
        internal readonly TextSpan m_oSpan;
        private readonly int m_iRows;
        private readonly int m_iColumns;

        internal Table(Document Document, int Start, int End, int NumRows, int NumColumns)
        {
            m_oDocument = Document;
            m_oSpan = new TextSpan(Start, End);
            m_iRows = NumRows;
            m_iColumns = NumColumns;
        }

        public Cell Cell(int Row, int Column)
        {
            if (Row < 1 || Row > m_iRows || Column < 1 || Column > m_iColumns)
            {
                throw ComError.Create("No such member of the collection.");
            }
            TextSpan oCell = CellSpans()[(Row - 1) * m_iColumns + Column - 1];
            return new TableCell { Range = new Range(m_oDocument, oCell.m_iStart, oCell.m_iEnd) };
        }

        // Each cell's text in row order, without its '\a'.
        private List<TextSpan> CellSpans()
        {
            var listCells = new List<TextSpan>();
            int iPos = m_oSpan.m_iStart;
            for (int i = 0; i < m_iRows * m_iColumns; i++)
            {
                int iMark = iPos <= m_oSpan.m_iEnd ? m_oDocument.m_sText.IndexOf('\a', iPos, m_oSpan.m_iEnd - iPos) : -1;
                if (iMark < 0)
                {
                    throw ComError.Create("The table's cell marks are gone.");
                }
                listCells.Add(new TextSpan(iPos, iMark));
                iPos = iMark + (i % m_iColumns == m_iColumns - 1 ? 2 : 1);
            }
            return listCells;
        }

        // The cell holding Position; a row's '\r' counts with its last cell.
        internal bool FindCell(int Position, out int Row, out int Column)
        {
            List<TextSpan> listCells = CellSpans();
            int i = 0;
            while (i < listCells.Count && Position > listCells[i].m_iEnd + (i % m_iColumns == m_iColumns - 1 ? 1 : 0))
            {
                i++;
            }
            Row = i / m_iColumns + 1;
            Column = i % m_iColumns + 1;
            return i < listCells.Count;
        }
    }

    public class Tables : OfficeCollection<Table>
    {
        private readonly Document m_oDocument;
        private readonly Range m_oRange;

        internal Tables(Document Document, Range Range)
        {
            m_oDocument = Document;
            m_oRange = Range;
        }

        internal override List<Table> Items() => m_oDocument.m_listTables.Where(t => m_oRange == null || m_oRange.Overlaps(t.m_oSpan)).ToList();

        // Inserts the empty table's text at the range's start.
        public Table Add(Range Range, int NumRows, int NumColumns)
        {
            if (NumRows < 1 || NumColumns < 1 || Range?.Parent != m_oDocument)
            {
                throw ComError.Create("Value out of range.");
            }
            string sText = string.Concat(Enumerable.Repeat(new string('\a', NumColumns) + "\r", NumRows));
            int iStart = Range.Start;
            // The range's own text is kept and the table goes in front of it, whereas in Word a
            // table added on a range that is not collapsed replaces that range.
            m_oDocument.Edit(iStart, iStart, sText, null);
            var oTable = new Table(m_oDocument, iStart, iStart + sText.Length, NumRows, NumColumns);
            m_oDocument.m_listTables.Add(oTable);
            m_oDocument.m_listTables.Sort((a, b) => a.m_oSpan.m_iStart.CompareTo(b.m_oSpan.m_iStart));
            return oTable;
        }
    }

    public class TableCell : Cell
    {
        public Range Range { get; internal set; }
    }

    public class TableColumn : Column
    {
        public int Index { get; internal set; }
    }

    public class Row
    {
        public int Index { get; internal set; }
    }

    public class Rows : OfficeCollection<Row>
    {
        internal Rows(IEnumerable<Row> Items) : base(Items)
        {
        }
    }

    public class Columns : OfficeCollection<Column>
    {
        internal Columns(IEnumerable<Column> Items) : base(Items)
        {
        }
    }

    public class Words : OfficeCollection<Range>
    {
        internal Words(IEnumerable<Range> Items) : base(Items)
        {
        }
    }

    public class Sentences : OfficeCollection<Range>
    {
        internal Sentences(IEnumerable<Range> Items) : base(Items)
        {
        }
    }

    public class Shape
    {
        public string Name { get; set; }
        public string AlternativeText { get; set; } = "";
    }

    public class Shapes : OfficeCollection<Shape>
    {
        private readonly List<Shape> m_listShapes = new List<Shape>();

        internal override List<Shape> Items() => m_listShapes.ToList();

        // Embeds the file; optional arguments arrive as Type.Missing.
        public Shape AddOLEObject(ref object ClassType, ref object FileName, ref object LinkToFile, ref object DisplayAsIcon, ref object IconFileName, ref object IconIndex, ref object IconLabel, ref object Left, ref object Top, ref object Width, ref object Height, ref object Anchor)
        {
            // FileName is used only to check that the file exists: nothing is embedded and every
            // other argument is ignored, whereas Word embeds or links the file and places the
            // shape as the arguments ask.
            string sFile = FileName as string;
            if (string.IsNullOrEmpty(sFile) || !File.Exists(sFile))
            {
                throw ComError.Create("File not found: " + sFile);
            }
            var oShape = new Shape { Name = "Object " + (m_listShapes.Count + 1) };
            m_listShapes.Add(oShape);
            return oShape;
        }
    }
}
