// Stand-in for Microsoft PowerPoint's object model: plain in-memory classes, nothing is rendered.
// Used because Office cannot run on this machine; names follow what the PowerPoint add-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Core
{
    public enum MsoShapeType
    {
        msoAutoShape = 1,
        msoGroup = 6,
        msoEmbeddedOLEObject = 7,
        msoPlaceholder = 14,
        msoTextBox = 17
    }

    public enum MsoTextOrientation
    {
        msoTextOrientationHorizontal = 1
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    public enum PpSaveAsFileType
    {
        ppSaveAsDefault = 11
    }

    public enum PpSelectionType
    {
        ppSelectionNone = 0,
        ppSelectionSlides = 1,
        ppSelectionShapes = 2
    }

    // Shared body of the collections: 1-based like Office, enumerated over a snapshot.
    public abstract class ComCollection<T> : IEnumerable
    {
        internal List<T> m_listItems = new List<T>();

        public int Count => m_listItems.Count;
        /// <summary>
        /// Only a number is accepted here, unlike PowerPoint, whose collections such as Shapes and
        /// Slides also take an item's name.
        /// </summary>
        public T this[int Index] => Index >= 1 && Index <= Count ? m_listItems[Index - 1] : throw new COMException("Index out of range: " + Index);
        public IEnumerator GetEnumerator() => m_listItems.ToList().GetEnumerator();
    }

    public class Application
    {
        internal DocumentWindow m_oActiveWindow;
        internal int m_iPresentationCount;

        public Application()
        {
            Presentations = new Presentations(this);
        }

        /// <summary>
        /// This stub returns a fixed number whatever the window, unlike PowerPoint, which returns
        /// its main window's handle.
        /// </summary>
        public int HWND => 0x000A0F2C;
        /// <summary>
        /// Always 16.0 here, unlike PowerPoint, which reports the installed version.
        /// </summary>
        public string Version => "16.0";
        public Presentations Presentations { get; }
        public DocumentWindow ActiveWindow => m_oActiveWindow ?? throw new COMException("ActiveWindow: no window is open");
        public Presentation ActivePresentation => m_oActiveWindow?.Presentation ?? throw new COMException("ActivePresentation: no window is open");
    }

    public class Presentations : ComCollection<Presentation>
    {
        private readonly Application m_oApplication;

        internal Presentations(Application oApplication)
        {
            m_oApplication = oApplication;
        }

        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            string sName = "Presentation" + (++m_oApplication.m_iPresentationCount);
            return Create(sName, sName, WithWindow);
        }

        // The file's content is not parsed: the presentation starts empty, like Add.
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            if (!File.Exists(FileName))
                throw new COMException("Open: file not found: " + FileName);
            return Create(Path.GetFileName(FileName), Path.GetFullPath(FileName), WithWindow);
        }

        private Presentation Create(string sName, string sFullName, MsoTriState eWithWindow)
        {
            var oPresentation = new Presentation(m_oApplication, sName, sFullName);
            m_listItems.Add(oPresentation);
            if (eWithWindow != MsoTriState.msoFalse)
            {
                var oWindow = new DocumentWindow(oPresentation);
                oPresentation.Windows.m_listItems.Add(oWindow);
                oWindow.Activate();
            }
            return oPresentation;
        }
    }

    public class Presentation
    {
        internal readonly Application m_oApplication;
        internal int m_iSlideCount;

        internal Presentation(Application oApplication, string sName, string sFullName)
        {
            m_oApplication = oApplication;
            Name = sName;
            FullName = sFullName;
            Slides = new Slides(this);
        }

        public string Name { get; }
        public string FullName { get; }
        public Slides Slides { get; }
        /// <summary>
        /// Every presentation gets one design with one layout here, whatever template or file it
        /// came from.
        /// </summary>
        public Designs Designs { get; } = new Designs { m_listItems = { new Design() } };
        public DocumentWindows Windows { get; } = new DocumentWindows();
        public Tags Tags { get; } = new Tags();

        public void Close()
        {
            m_oApplication.Presentations.m_listItems.Remove(this);
            Windows.m_listItems.Clear();
            if (m_oApplication.m_oActiveWindow?.Presentation == this)
                m_oApplication.m_oActiveWindow = m_oApplication.Presentations.m_listItems.SelectMany(o => o.Windows.m_listItems).LastOrDefault();
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(Path.GetDirectoryName(FullName)))
                throw new COMException("Save: the presentation was never saved");
            SaveCopyAs(FullName);
        }

        // Writes a text dump: each slide's name, then each shape's name, text and alternative text.
        public void SaveCopyAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault)
        {
            // FileFormat is ignored here and the text dump is written for every format, unlike
            // PowerPoint, which saves in the format asked for.
            var sb = new StringBuilder();
            foreach (Slide oSlide in Slides)
            {
                sb.AppendLine(oSlide.Name);
                foreach (Shape oShape in oSlide.Shapes)
                    Dump(oShape, sb);
            }
            try
            {
                File.WriteAllText(FileName, sb.ToString());
            }
            catch (Exception e)
            {
                throw new COMException("SaveCopyAs: " + e.Message);
            }
        }

        private static void Dump(Shape oShape, StringBuilder sb)
        {
            sb.AppendLine(oShape.Name).AppendLine(oShape.TextFrame.TextRange.Text).AppendLine(oShape.AlternativeText);
            foreach (Shape oItem in oShape.GroupItems)
                Dump(oItem, sb);
        }
    }

    public class DocumentWindows : ComCollection<DocumentWindow>
    {
    }

    public class Designs : ComCollection<Design>
    {
    }

    public class Design
    {
        public Master SlideMaster { get; } = new Master();
    }

    public class Master
    {
        public CustomLayouts CustomLayouts { get; } = new CustomLayouts { m_listItems = { new CustomLayout() } };
    }

    public class CustomLayouts : ComCollection<CustomLayout>
    {
    }

    public class CustomLayout
    {
        // (name prefix, top, height) of each placeholder; a slide numbers them "Title 1", "Content Placeholder 2".
        internal readonly (string, float, float)[] m_arPlaceholders = { ("Title", 28.75f, 104.4f), ("Content Placeholder", 143.75f, 342.6f) };

        public string Name => "Title and Content";
    }

    public class Slides : ComCollection<Slide>
    {
        private readonly Presentation m_oPresentation;

        internal Slides(Presentation oPresentation)
        {
            m_oPresentation = oPresentation;
        }

        // The new slide becomes the one shown by the presentation's windows.
        public Slide AddSlide(int Index, CustomLayout pCustomLayout)
        {
            if (Index < 1 || Index > Count + 1)
                throw new COMException("AddSlide: index out of range: " + Index);
            var oSlide = new Slide(m_oPresentation, "Slide" + (++m_oPresentation.m_iSlideCount));
            foreach (var (sPrefix, fTop, fHeight) in pCustomLayout.m_arPlaceholders)
                oSlide.Shapes.Add(MsoShapeType.msoPlaceholder, sPrefix, 66, fTop, 828, fHeight);
            m_listItems.Insert(Index - 1, oSlide);
            foreach (DocumentWindow oWindow in m_oPresentation.Windows)
                oWindow.View.Slide = oSlide;
            return oSlide;
        }
    }

    public class Slide
    {
        internal readonly Presentation m_oPresentation;
        internal int m_iShapeCount;

        internal Slide(Presentation oPresentation, string sName)
        {
            m_oPresentation = oPresentation;
            Name = sName;
            Shapes = new Shapes(this);
        }

        public string Name { get; set; }
        public Shapes Shapes { get; }
        public Tags Tags { get; } = new Tags();
    }

    public class Shapes : ComCollection<Shape>
    {
        private readonly Slide m_oSlide;

        internal Shapes(Slide oSlide)
        {
            m_oSlide = oSlide;
        }

        public ShapeRange Range => new ShapeRange(m_listItems);

        public Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height)
        {
            // Orientation is ignored here; the text box is always horizontal.
            return Add(MsoShapeType.msoTextBox, "TextBox", Left, Top, Width, Height);
        }

        public Shape AddOLEObject(float Left, float Top, float Width, float Height, string ClassName, string FileName, MsoTriState DisplayAsIcon, string IconFileName, int IconIndex, string IconLabel, MsoTriState Link)
        {
            // Only the file's existence is checked here. Nothing is embedded or linked, and the
            // class name, icon and link arguments are ignored, unlike PowerPoint, which embeds the
            // file's content.
            if (!File.Exists(FileName))
                throw new COMException("AddOLEObject: file not found: " + FileName);
            return Add(MsoShapeType.msoEmbeddedOLEObject, "Object", Left, Top, Width, Height);
        }

        internal Shape Add(MsoShapeType eType, string sPrefix, float fLeft, float fTop, float fWidth, float fHeight)
        {
            var oShape = new Shape(m_oSlide, eType, sPrefix) { Left = fLeft, Top = fTop, Width = fWidth, Height = fHeight };
            m_listItems.Add(oShape);
            return oShape;
        }
    }

    public class Shape
    {
        internal readonly Slide m_oSlide;
        internal Shape m_oGroup;
        private readonly TextFrame m_oTextFrame = new TextFrame();

        // Named from a per-slide counter, e.g. "TextBox 3".
        internal Shape(Slide oSlide, MsoShapeType eType, string sPrefix)
        {
            m_oSlide = oSlide;
            Type = eType;
            Name = sPrefix + " " + (++oSlide.m_iShapeCount);
        }

        public string Name { get; set; }
        public string AlternativeText { get; set; } = "";
        public MsoShapeType Type { get; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public Tags Tags { get; } = new Tags();
        public TextFrame TextFrame => m_oTextFrame;
        /// <summary>
        /// TextFrame2 returns the same TextFrame object here, unlike PowerPoint, where it is a
        /// separate Office TextFrame2 object with its own properties.
        /// </summary>
        public TextFrame TextFrame2 => m_oTextFrame;
        public GroupShapes GroupItems { get; } = new GroupShapes();

        internal Shape TopLevel => m_oGroup == null ? this : m_oGroup.TopLevel;
        internal bool IsWithin(Shape oShape) => this == oShape || m_oGroup != null && m_oGroup.IsWithin(oShape);

        public void Delete()
        {
            (m_oGroup != null ? m_oGroup.GroupItems.m_listItems : m_oSlide.Shapes.m_listItems).Remove(this);
            foreach (DocumentWindow oWindow in m_oSlide.m_oPresentation.Windows)
                oWindow.Selection.Forget(this);
        }

        // Selects in the window showing this shape's slide; msoFalse adds to the selection.
        public void Select(MsoTriState Replace = MsoTriState.msoTrue)
        {
            var oWindow = m_oSlide.m_oPresentation.Windows.m_listItems.FirstOrDefault(o => o.View.Slide == m_oSlide)
                ?? throw new COMException("Shape.Select: its slide is not shown");
            oWindow.Selection.Add(this, Replace != MsoTriState.msoFalse);
        }
    }

    public class GroupShapes : ComCollection<Shape>
    {
    }

    public class ShapeRange : ComCollection<Shape>
    {
        internal ShapeRange(IEnumerable<Shape> listShapes)
        {
            m_listItems = listShapes.Distinct().ToList();
        }

        // Replaces the shapes on their slide by a new group holding them.
        public Shape Group()
        {
            var oSlide = m_listItems.FirstOrDefault()?.m_oSlide;
            if (Count < 2 || m_listItems.Any(o => !oSlide.Shapes.m_listItems.Contains(o)))
                throw new COMException("Group: needs two or more shapes of one slide");
            var listSlide = oSlide.Shapes.m_listItems;
            var listItems = m_listItems.OrderBy(o => listSlide.IndexOf(o)).ToList();
            int iIndex = listSlide.IndexOf(listItems.Last()) - (Count - 1);
            float fLeft = listItems.Min(o => o.Left), fTop = listItems.Min(o => o.Top);
            var oGroup = new Shape(oSlide, MsoShapeType.msoGroup, "Group")
            {
                Left = fLeft,
                Top = fTop,
                Width = listItems.Max(o => o.Left + o.Width) - fLeft,
                Height = listItems.Max(o => o.Top + o.Height) - fTop
            };
            foreach (Shape oShape in listItems)
            {
                listSlide.Remove(oShape);
                oShape.m_oGroup = oGroup;
            }
            oGroup.GroupItems.m_listItems = listItems;
            listSlide.Insert(iIndex, oGroup);
            foreach (DocumentWindow oWindow in oSlide.m_oPresentation.Windows)
                oWindow.Selection.Regroup(listItems, oGroup);
            return oGroup;
        }
    }

    public class Tags
    {
        private readonly Dictionary<string, string> m_mapTags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public int Count => m_mapTags.Count;
        public string this[string Name] => m_mapTags.TryGetValue(Name, out string sValue) ? sValue : "";

        public void Add(string Name, string Value)
        {
            m_mapTags[Name] = Value;
        }

        public void Delete(string Name)
        {
            if (!m_mapTags.Remove(Name))
                throw new COMException("Tags.Delete: no tag " + Name);
        }
    }

    public class DocumentWindow
    {
        internal DocumentWindow(Presentation oPresentation)
        {
            Presentation = oPresentation;
            Selection = new Selection(this);
            View = new View(this);
        }

        public Presentation Presentation { get; }
        public View View { get; }
        public Selection Selection { get; }

        public void Activate()
        {
            Presentation.m_oApplication.m_oActiveWindow = this;
        }

        /// <summary>
        /// This stub assumes 96 pixels per inch and ignores zoom and the window's position on
        /// screen, unlike PowerPoint, which converts slide points to screen coordinates of the
        /// window.
        /// </summary>
        public int PointsToScreenPixelsX(float Points) => (int)Math.Round(Points * 96 / 72);
        public int PointsToScreenPixelsY(float Points) => (int)Math.Round(Points * 96 / 72);
    }

    public class View
    {
        private readonly DocumentWindow m_oWindow;
        private Slide m_oSlide;

        internal View(DocumentWindow oWindow)
        {
            m_oWindow = oWindow;
        }

        // The shown slide, null before any slide exists; showing another slide clears the selection.
        public Slide Slide
        {
            get => m_oSlide;
            set
            {
                m_oSlide = value;
                m_oWindow.Selection.Unselect();
            }
        }
    }

    public class Selection
    {
        private readonly DocumentWindow m_oWindow;
        private readonly List<Shape> m_listShapes = new List<Shape>();
        private readonly List<Shape> m_listChildren = new List<Shape>();

        internal Selection(DocumentWindow oWindow)
        {
            m_oWindow = oWindow;
        }

        /// <summary>
        /// Only a shape selection or none is reported here; PowerPoint also reports slide and text
        /// selections.
        /// </summary>
        public PpSelectionType Type => m_listShapes.Count + m_listChildren.Count > 0 ? PpSelectionType.ppSelectionShapes : PpSelectionType.ppSelectionNone;

        // With group items selected, the top-level groups holding them; with no shape selected it throws, as PowerPoint does.
        public ShapeRange ShapeRange => Type == PpSelectionType.ppSelectionShapes ? new ShapeRange(HasChildShapeRange ? m_listChildren.Select(o => o.TopLevel) : m_listShapes) : throw new COMException("ShapeRange: nothing appropriate is selected");
        public bool HasChildShapeRange => m_listChildren.Count > 0;
        public ShapeRange ChildShapeRange => HasChildShapeRange ? new ShapeRange(m_listChildren) : throw new COMException("ChildShapeRange: no group items selected");
        public SlideRange SlideRange => new SlideRange(m_oWindow.View.Slide);

        public void Unselect()
        {
            m_listShapes.Clear();
            m_listChildren.Clear();
        }

        // A group item goes to the child selection, which cannot mix with a top-level selection.
        internal void Add(Shape oShape, bool bReplace)
        {
            var list = oShape.m_oGroup == null ? m_listShapes : m_listChildren;
            if (bReplace || (list == m_listShapes ? m_listChildren : m_listShapes).Count > 0)
                Unselect();
            if (!list.Contains(oShape))
                list.Add(oShape);
        }

        // Drops a deleted shape, and any selected item inside it.
        internal void Forget(Shape oShape)
        {
            m_listShapes.Remove(oShape);
            m_listChildren.RemoveAll(o => o.IsWithin(oShape));
        }

        internal void Regroup(List<Shape> listItems, Shape oGroup)
        {
            if (m_listShapes.RemoveAll(listItems.Contains) > 0)
                m_listShapes.Add(oGroup);
        }
    }

    public class SlideRange : ComCollection<Slide>
    {
        internal SlideRange(Slide oSlide)
        {
            if (oSlide != null)
                m_listItems.Add(oSlide);
        }
    }

    public class TextFrame
    {
        public TextRange TextRange { get; } = new TextRange();
        public MsoTriState WordWrap { get; set; } = MsoTriState.msoTrue;
        public MsoAutoSize AutoSize { get; set; } = MsoAutoSize.msoAutoSizeNone;
    }

    public class TextRange
    {
        public string Text { get; set; } = "";
        public Font Font { get; } = new Font();
    }

    public class Font
    {
        public float Size { get; set; } = 18;
        public MsoTriState Bold { get; set; } = MsoTriState.msoFalse;
        public FillFormat Fill { get; } = new FillFormat();
    }

    public class FillFormat
    {
        public ColorFormat ForeColor { get; } = new ColorFormat();
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
    }
}
