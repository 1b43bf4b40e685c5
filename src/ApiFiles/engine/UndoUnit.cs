/*
 * Undo and redo units for dropping a marker. MarkerUndoUnit snapshots a live marker's document,
 * position, anchor and style, then cleans the marker up and removes it from the stack. Its reverse
 * is a MarkerRedoUnit, which recreates a marker from that snapshot and pushes it. The reverse of
 * that unit wraps the new marker, so the two kinds of unit alternate.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace ElneTra {
    class MarkerUndoUnit : UndoUnit {
        private MarkerStack _Stack;
        /// <summary>
        /// Held weakly so the undo history does not keep the marker alive; once it has been
        /// collected, Execute does nothing.
        /// </summary>
        private WeakReference _Marker;
        private string _DocumentFullName;
        private int _Line, _Column, _AnchorLine, _AnchorColumn;
        private MarkerStyle _Style;

        public MarkerUndoUnit(MarkerStack stack, IMarker marker) {
            _Stack = stack;
            if(marker != null)
                _Marker = new WeakReference(marker);
        }
        protected override void Execute() {
            if(_Marker == null || !_Marker.IsAlive) return;
            IMarker marker = (IMarker)_Marker.Target;
            TextDocument document = marker.TextDocument;
            if(document != null)
                _DocumentFullName = document.FullName;
            _Line = marker.Line;
            _Column = marker.Column;
            _Style = marker.Style;
            // The marker must also implement ISelectionMarker and IMarkerHelper, or these casts
            // throw InvalidCastException.
            ISelectionMarker selectionMarker = (ISelectionMarker)marker;
            _AnchorLine = selectionMarker.AnchorLine;
            _AnchorColumn = selectionMarker.AnchorColumn;
            ((IMarkerHelper)marker).CleanUp();
            // Removal is skipped when the marker is no longer on the stack.
            if(_Stack.Contains(marker))
                _Stack.Remove(marker);
        }
        /// <summary>
        /// Built from the snapshot taken in Execute. If Execute returned early, line and column
        /// remain 0 and the redo unit does nothing.
        /// </summary>
        protected override UndoUnit ReverseUnit() {
            return new MarkerRedoUnit(_Stack, _DocumentFullName, _Line, _Column, _AnchorLine, _AnchorColumn, _Style);
        }
        protected override string Description {
            get { return "Marker dropped"; }
        }
        public IMarker Marker {
            get { return _Marker != null && _Marker.IsAlive ? ((IMarker)_Marker.Target) : null; }
        }
    }
    class MarkerRedoUnit : UndoUnit {
        private string _DocumentFullName;

        private MarkerStack _Stack;
        private int _Line, _Column, _AnchorLine, _AnchorColumn;
        private MarkerStyle _Style;
        private IMarker _Marker;
        public MarkerRedoUnit(MarkerStack stack, string documentFullName, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style) {
            _DocumentFullName = documentFullName;
            _Stack = stack;
            _Line = line;
            _Column = column;
            _AnchorLine = anchorLine;
            _AnchorColumn = anchorColumn;
            _Style = style;
        }
        protected override void Execute() {
            if(_Line == 0 && _Column == 0) return;
            // The document is looked up by the full name recorded at undo time; if it is not
            // found, no marker is recreated.
            TextDocument document = CodeRush.Documents.Get(_DocumentFullName) as TextDocument;
            if(document == null) return;
            _Marker = new Marker(document, _Line, _Column, _AnchorLine, _AnchorColumn, _Style, 0, false);
            _Stack.Push(_Marker);
        }
        protected override UndoUnit ReverseUnit() {
            // Wraps the recreated marker. If Execute skipped, _Marker is null and the resulting
            // undo unit does nothing.
            return new MarkerUndoUnit(_Stack, _Marker);
        }
        protected override string Description {
            get { return "Marker removed"; }
        }
    }
}
