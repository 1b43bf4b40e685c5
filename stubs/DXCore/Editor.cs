// Stand-in for DXCore: the editor's documents and views.
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.DXCore.Adornments;

namespace DevExpress.CodeRush.Core {
    public class Document {
        public Document(string fullName) {
            FullName = fullName;
        }
        public string FullName { get; private set; }
        public string Name { get { return Path.GetFileName(FullName); } }
    }

    public class TextDocument : Document {
        private readonly List<string> _Lines;
        private readonly List<TextDocumentAdornment> _Adornments = new List<TextDocumentAdornment>();
        internal readonly List<TextView> Views = new List<TextView>();
        // Raised after an edit, before the plug-ins hear of it.
        public event TextChangedEventHandler TextChanged;

        public TextDocument(string fullName, string text) : base(fullName) {
            _Lines = new List<string>(text.Replace("\r\n", "\n").Split('\n'));
        }
        public IList<string> Lines { get { return _Lines.AsReadOnly(); } }
        public TextView ActiveView { get; internal set; }
        public TextDocumentAdornment[] Adornments { get { return _Adornments.ToArray(); } }
        public void AddAdornment(TextDocumentAdornment adornment) {
            _Adornments.Add(adornment);
        }
        public void RemoveAdornment(TextDocumentAdornment adornment) {
            _Adornments.Remove(adornment);
        }
        // The views paint on demand (TextView.Render): nothing is kept to refresh.
        public void RefreshViews() {
        }
        // Replaces the range with the text ('\n' breaks a line); what follows the text moves with it.
        public TextChangedEventArgs Replace(SourceRange range, string text) {
            SourcePoint top = Clip(range.Top), bottom = Clip(range.Bottom);
            string head = _Lines[top.Line - 1].PadRight(top.Offset - 1).Substring(0, top.Offset - 1);
            string tail = _Lines[bottom.Line - 1].Substring(Math.Min(bottom.Offset - 1, _Lines[bottom.Line - 1].Length));
            string[] inserted = (head + text + tail).Split('\n');
            _Lines.RemoveRange(top.Line - 1, bottom.Line - top.Line + 1);
            _Lines.InsertRange(top.Line - 1, inserted);
            SourcePoint end = new SourcePoint(top.Line + inserted.Length - 1, inserted[inserted.Length - 1].Length - tail.Length + 1);
            TextChangedEventArgs ea = new TextChangedEventArgs(this, new SourceRange(top, bottom), new SourceRange(top, end));
            foreach(TextDocumentAdornment adornment in _Adornments) {
                adornment.Start = ToDocPoint(ea.Move(new SourcePoint(adornment.Start.Row, adornment.Start.Column)));
                adornment.End = ToDocPoint(ea.Move(new SourcePoint(adornment.End.Row, adornment.End.Column)));
            }
            foreach(TextView view in Views)
                view.Select(ea.Move(view.Selection.AnchorSourcePoint), ea.Move(view.Caret.SourcePoint));
            if(TextChanged != null)
                TextChanged(ea);
            foreach(StandardPlugIn plugIn in StandardPlugIn.Initialized)
                plugIn.OnTextChanged(ea);
            return ea;
        }
        internal SourcePoint Clip(SourcePoint point) {
            int line = Math.Max(1, Math.Min(point.Line, _Lines.Count));
            return new SourcePoint(line, Math.Max(1, point.Offset));
        }
        private static DocPoint ToDocPoint(SourcePoint point) {
            return new DocPoint(point.Line, point.Offset);
        }
    }

    public class TextView {
        private const int VisibleLines = 30;
        private SourcePoint _Caret = new SourcePoint(1, 1), _Anchor = new SourcePoint(1, 1);
        private int _TopLine = 1;

        internal TextView(TextDocument document) {
            TextDocument = document;
            Caret = new TextViewCaret(this);
            Selection = new TextViewSelection(this);
        }
        public TextDocument TextDocument { get; private set; }
        public TextViewCaret Caret { get; private set; }
        public TextViewSelection Selection { get; private set; }
        /// <summary>
        /// This stub always returns 16 pixels, while a real view's line height follows its editor
        /// font.
        /// </summary>
        public int LineHeight { get { return 16; } }
        public int TopLine {
            get { return _TopLine; }
            set {
                if(_TopLine == value)
                    return;
                _TopLine = value;
                foreach(StandardPlugIn plugIn in StandardPlugIn.Initialized)
                    plugIn.OnEditorScrolled(new EditorScrolledEventArgs(this));
            }
        }
        public void Activate() {
            CodeRush.TextViews.Activate(this);
        }
        public void MoveCaret(SourcePoint caret) {
            Select(caret, caret);
        }
        // Sets the selection, from its anchor to the caret, and scrolls the caret into sight.
        public void Select(SourcePoint anchor, SourcePoint caret) {
            _Anchor = TextDocument.Clip(anchor);
            _Caret = TextDocument.Clip(caret);
            if(_Caret.Line < TopLine)
                TopLine = _Caret.Line;
            else if(_Caret.Line >= TopLine + VisibleLines)
                TopLine = _Caret.Line - VisibleLines + 1;
        }
        // Asks each adornment of the document to render on a surface that prints every shape.
        public void Render() {
            foreach(TextDocumentAdornment adornment in TextDocument.Adornments)
                adornment.Render(this);
        }
        internal SourcePoint AnchorPoint { get { return _Anchor; } }
        internal SourcePoint CaretPoint { get { return _Caret; } }
    }
    public class TextViewCaret {
        private readonly TextView _View;
        internal TextViewCaret(TextView view) { _View = view; }
        public SourcePoint SourcePoint { get { return _View.CaretPoint; } }
    }
    public class TextViewSelection {
        private readonly TextView _View;
        internal TextViewSelection(TextView view) { _View = view; }
        public bool Exists { get { return _View.AnchorPoint != _View.CaretPoint; } }
        public SourcePoint AnchorSourcePoint { get { return _View.AnchorPoint; } }
    }
    // A view's scroll position, as CodeRush.TextViews.SavePosition keeps it.
    public class TextViewPosition {
        internal TextViewPosition(TextView view) {
            TextView = view;
            TopLine = view.TopLine;
        }
        public TextView TextView { get; private set; }
        public int TopLine { get; private set; }
    }
    public class EditPoint {
        public EditPoint(int line, int offset) {
            Line = line;
            Offset = offset;
        }
        public int Line { get; private set; }
        public int Offset { get; private set; }
    }
}
