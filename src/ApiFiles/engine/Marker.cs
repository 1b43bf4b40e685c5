/*
 * A marker records a caret position, and optionally a selection anchor, in a document so that a
 * view can be brought back to it later. While it is attached, it handles the document's
 * TextChanged to move its points along with edits. It draws itself as a document adornment unless
 * it is hidden or invisible. RestorePosition activates a view, restores the saved scroll position
 * and selects from the anchor to the caret. CleanUp removes the adornment and stops the tracking.
 * TextDocumentClosing and TextDocumentOpening let a marker outlive its document's closing and
 * attach again when the document is reopened.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.DXCore.Adornments;
using DevExpress.DXCore.Platform.Drawing;

namespace ElneTra {
    class Marker : IMarker, ISelectionMarker, IMarkerHelper {
        private TextDocument _TextDocument;
        private string _FileName;
        private SourcePoint _Caret, _Anchor;
        private bool _HasSelection;
        /// <summary>
        /// Columns past the end of the line, which cannot be held as a real offset. Column adds
        /// them back onto the caret offset.
        /// </summary>
        private int _VirtualSpaces;
        /// <summary>
        /// Lines of the caret and anchor as they were just before the latest text change.
        /// </summary>
        private int _RecentLine, _RecentAnchorLine;
        private MarkerStyle _Style;
        private bool _Temporal, _Hidden;
        private int _SecondsRemaining;
        /// <summary>
        /// Scroll state of the view that was active at the drop; it may be null.
        /// </summary>
        private TextViewPosition _ViewPosition;
        private DocumentMarker _Adornment;

        public Marker(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden)
            : this(document, line, column, line, column, style, lifeSpan, hidden) {
        }
        /// <summary>
        /// The document's active view position is saved at the moment of the drop, so
        /// RestorePosition can bring back the same scroll position.
        /// </summary>
        public Marker(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden)
            : this(document, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden, CodeRush.TextViews.SavePosition(document.ActiveView)) {
        }
        public Marker(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, TextViewPosition viewPosition)
            : this(document, line, column, line, column, style, lifeSpan, hidden, viewPosition) {
        }
        private Marker(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, TextViewPosition viewPosition)
            : this(document.FullName, new SourcePoint(line, column), new SourcePoint(anchorLine, anchorColumn), style) {
            // Any positive life span makes the marker temporal, and SecondsRemaining starts at
            // that value; 0 gives a permanent marker.
            _Temporal = lifeSpan > 0;
            _SecondsRemaining = lifeSpan;
            _Hidden = hidden;
            _ViewPosition = viewPosition;
            // Lines is 0-based while line is 1-based. For a line "abc", lineEnd is 4; a column of
            // 7 gives 3 virtual spaces and a real caret at offset 4, and Column still reports 7.
            // The anchor is not clamped.
            int lineEnd = document.Lines[line - 1].Length + 1;
            if(column > lineEnd) {
                _VirtualSpaces = column - lineEnd;
                _Caret = new SourcePoint(line, lineEnd);
            }
            // Attaching comes last, so edits are tracked only once every field is set.
            Attach(document);
        }
        /// <summary>
        /// This constructor attaches to no document and saves no view position. HasSelection is
        /// true only when the caret and the anchor differ.
        /// </summary>
        protected Marker(string fileName, SourcePoint caret, SourcePoint anchor, MarkerStyle style) {
            _FileName = fileName;
            _Caret = caret;
            _Anchor = anchor;
            _HasSelection = caret != anchor;
            _Style = style;
            _RecentLine = caret.Line;
            _RecentAnchorLine = anchor.Line;
        }

        public TextDocument TextDocument { get { return _TextDocument; } }
        public string FileName { get { return _FileName; } }
        public int Line { get { return _Caret.Line; } }
        public int Offset { get { return _Caret.Offset; } }
        public int Column { get { return _Caret.Offset + _VirtualSpaces; } }
        public bool HasSelection { get { return _HasSelection; } }
        /// <summary>
        /// Without a selection the anchor properties mirror the caret, virtual spaces included.
        /// With a selection, AnchorColumn is the bare anchor offset.
        /// </summary>
        public int AnchorLine { get { return _HasSelection ? _Anchor.Line : Line; } }
        public int AnchorOffset { get { return _HasSelection ? _Anchor.Offset : Offset; } }
        public int AnchorColumn { get { return _HasSelection ? _Anchor.Offset : Column; } }
        public int RecentLine { get { return _RecentLine; } }
        public int RecentAnchorLine { get { return _RecentAnchorLine; } }
        public int VirtualSpaces { get { return _VirtualSpaces; } }
        public MarkerStyle Style { get { return _Style; } }
        public bool Hidden { get { return _Hidden; } }
        public bool Temporal { get { return _Temporal; } }
        public int SecondsRemaining {
            get { return _SecondsRemaining; }
            set { _SecondsRemaining = value; }
        }

        /// <summary>
        /// When the marker is drawn, the adornment is rebuilt so that it matches the new Column; an
        /// undrawn marker only has its count reset.
        /// </summary>
        public void ResetVirtualSpaces() {
            _VirtualSpaces = 0;
            if(_Adornment == null)
                return;
            RemoveAdornment();
            AddAdornment();
        }
        public void AddAdornment() {
            // The guard makes repeated calls safe: a marker with no document, one already drawn, a
            // hidden one, or one of Invisible style gets no new adornment.
            if(_TextDocument == null || _Adornment != null || _Hidden || _Style == MarkerStyle.Invisible)
                return;
            _Adornment = NewAdornment(new DocPoint(Line, Column), new DocPoint(AnchorLine, AnchorColumn), AdornmentColor);
            _TextDocument.AddAdornment(_Adornment);
        }
        protected virtual DocumentMarker NewAdornment(DocPoint start, DocPoint end, Color color) {
            return new DocumentMarker("Marker", start, end, color);
        }
        private Color AdornmentColor {
            get { return Color.ConvertFrom(MarkerEnginePlugIn.GetGdiMarkerColor(this)); }
        }
        public void RemoveAdornment() {
            if(_Adornment == null)
                return;
            if(_TextDocument != null)
                _TextDocument.RemoveAdornment(_Adornment);
            _Adornment = null;
        }
        public void Invalidate() {
            if(_TextDocument != null)
                _TextDocument.RefreshViews();
        }
        /// <summary>
        /// Only a marker that is already drawn is recoloured; it picks up the settings' colour the
        /// next time it is drawn.
        /// </summary>
        public void OnSettingsChanged(Settings settings) {
            if(_Adornment != null)
                _Adornment.FillColor = AdornmentColor;
        }

        /// <summary>
        /// Restoring uses up the marker: after the view is shown, its adornment is removed and
        /// edits are no longer tracked.
        /// </summary>
        public virtual TextView RestorePosition() {
            TextView view = ShowPosition();
            CleanUp();
            return view;
        }
        protected TextView ShowPosition() {
            if(_TextDocument == null)
                return null;
            TextView view = CodeRush.TextViews.Active;
            // The active view is used only when the setting allows it and that view shows this
            // document. Otherwise the saved view is used if it still shows this document, and
            // failing that the document's own active view.
            if(!MarkerEnginePlugIn.Settings.UseActiveViewForMarkerCollect || view == null || view.TextDocument != _TextDocument)
                view = _ViewPosition != null && _ViewPosition.TextView.TextDocument == _TextDocument ? _ViewPosition.TextView : _TextDocument.ActiveView;
            view.Activate();
            // The scroll position is restored only when the chosen view is the one that was saved,
            // because TopLine belongs to that view.
            if(_ViewPosition != null && _ViewPosition.TextView == view)
                view.TopLine = _ViewPosition.TopLine;
            // The selection runs from the anchor to the caret, so the caret ends on the marker's
            // point, virtual columns included.
            view.Select(new SourcePoint(AnchorLine, AnchorColumn), new SourcePoint(Line, Column));
            return view;
        }
        public void CleanUpViewPosition() {
            _ViewPosition = null;
        }
        public void CleanUp() {
            RemoveAdornment();
            Detach();
        }
        /// <summary>
        /// The file name is kept after the document is let go, so the marker can be matched again
        /// when the file reopens.
        /// </summary>
        public void TextDocumentClosing() {
            CleanUp();
            _TextDocument = null;
        }
        public void TextDocumentOpening(TextDocument document) {
            Attach(document);
            AddAdornment();
        }

        private void Attach(TextDocument document) {
            _TextDocument = document;
            _TextDocument.TextChanged += TextDocument_TextChanged;
        }
        private void Detach() {
            if(_TextDocument != null)
                _TextDocument.TextChanged -= TextDocument_TextChanged;
        }
        /// <summary>
        /// The current lines are recorded as recent before the points move. The anchor is moved
        /// only when there is a selection, since otherwise the anchor properties take the caret's
        /// values.
        /// </summary>
        private void TextDocument_TextChanged(TextChangedEventArgs ea) {
            _RecentLine = Line;
            _RecentAnchorLine = AnchorLine;
            _Caret = ea.Move(_Caret);
            if(_HasSelection)
                _Anchor = ea.Move(_Anchor);
        }
    }
}
