// Stand-in for DXCore: event arguments, handlers and EventNexus.
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
    public delegate void DefaultHandler();
    public delegate void DXCoreLoadedEventHandler(DXCoreLoadedEventArgs ea);
    public delegate void OptionsChangedEventHandler(OptionsChangedEventArgs ea);
    public delegate void DocumentEventHandler(DocumentEventArgs ea);
    public delegate void TextDocumentEventHandler(TextDocumentEventArgs ea);
    public delegate void TextViewHandler(TextViewEventArgs ea);
    public delegate void EditorScrolledEventHandler(EditorScrolledEventArgs ea);
    public delegate void TextChangedEventHandler(TextChangedEventArgs ea);
    public delegate void MarkerEventHandler(MarkerEventArgs ea);
    public delegate void ExecuteEventHandler(ExecuteTextCommandEventArgs ea);
    public delegate void BeforeTextExpansionEventHandler(BeforeTextExpansionEventArgs ea);
    public delegate void AfterTextExpansionEventHandler(AfterTextExpansionEventArgs ea);
    public delegate void CommandExecuteEventHandler(ExecuteEventArgs ea);
    public delegate void CheckActionAvailabilityEventHandler(CheckActionAvailabilityEventArgs ea);

    public class DXCoreLoadedEventArgs : EventArgs {
    }
    public class OptionsChangedEventArgs : EventArgs {
        public OptionsChangedEventArgs(Type page) {
            OptionsPages = new List<Type> { page };
        }
        public List<Type> OptionsPages { get; private set; }
    }
    public class DocumentEventArgs : EventArgs {
        public DocumentEventArgs(Document document) { Document = document; }
        public Document Document { get; private set; }
    }
    public class TextDocumentEventArgs : EventArgs {
        public TextDocumentEventArgs(TextDocument document) { TextDocument = document; }
        public TextDocument TextDocument { get; private set; }
    }
    public class TextViewEventArgs : EventArgs {
        public TextViewEventArgs(TextView view) { TextView = view; }
        public TextView TextView { get; private set; }
    }
    public class EditorScrolledEventArgs : TextViewEventArgs {
        public EditorScrolledEventArgs(TextView view) : base(view) { }
    }
    public class MarkerEventArgs : EventArgs {
        public MarkerEventArgs(IMarker marker) { Marker = marker; }
        public IMarker Marker { get; private set; }
    }
    public class TextChangedEventArgs : EventArgs {
        public TextChangedEventArgs(TextDocument document, SourceRange deletion, SourceRange insertion) {
            TextDocument = document;
            Deletion = deletion;
            Insertion = insertion;
        }
        public TextDocument TextDocument { get; private set; }
        // In the lines as they stood before the change.
        public SourceRange Deletion { get; private set; }
        // In the lines as they stand after it.
        public SourceRange Insertion { get; private set; }
        // Where a point of the old text stands now: in the deletion it goes to its start, at or after the insertion it moves on.
        public SourcePoint Move(SourcePoint point) {
            SourcePoint top = Deletion.Top, bottom = Deletion.Bottom;
            if(!(point < bottom))
                point = point.Line == bottom.Line ? new SourcePoint(top.Line, top.Offset + point.Offset - bottom.Offset) : new SourcePoint(point.Line - bottom.Line + top.Line, point.Offset);
            else if(point > top)
                point = top;
            SourcePoint start = Insertion.Start, end = Insertion.End;
            if(point < start)
                return point;
            return point.Line == start.Line ? new SourcePoint(end.Line, end.Offset + point.Offset - start.Offset) : new SourcePoint(point.Line + end.Line - start.Line, point.Offset);
        }
    }
    public class ExecuteEventArgs : EventArgs {
        public bool Handled { get; set; }
    }
    public class CheckActionAvailabilityEventArgs : EventArgs {
        public bool Available { get; set; }
    }
    public class BeforeTextExpansionEventArgs : EventArgs {
    }
    public class ExecuteTextCommandEventArgs : EventArgs {
        private Dictionary<string, SourcePoint> _Positions;
        internal ExecuteTextCommandEventArgs(TextView view, SourcePoint insertionPoint, Dictionary<string, SourcePoint> positions) {
            TextView = view;
            InsertionPoint = insertionPoint;
            _Positions = positions;
        }
        public TextView TextView { get; private set; }
        public TextDocument TextDocument { get { return TextView.TextDocument; } }
        public SourcePoint InsertionPoint { get; private set; }
        public void StorePosition(string name, bool track) {
            _Positions[name] = InsertionPoint;
        }
    }
    public class AfterTextExpansionEventArgs : EventArgs {
        private Dictionary<string, SourcePoint> _Positions;
        internal AfterTextExpansionEventArgs(TextDocument document, Dictionary<string, SourcePoint> positions) {
            TextDocument = document;
            _Positions = positions;
        }
        public TextDocument TextDocument { get; private set; }
        public EditPoint GetPosition(string name) {
            SourcePoint point;
            return _Positions.TryGetValue(name, out point) ? new EditPoint(point.Line, point.Offset) : null;
        }
    }

    public static class EventNexus {
        public static event DXCoreLoadedEventHandler DXCoreLoaded;
        public static void OnDXCoreLoaded() {
            if(DXCoreLoaded != null)
                DXCoreLoaded(new DXCoreLoadedEventArgs());
        }
        public static void OnBeginShutdown() {
            foreach(StandardPlugIn plugIn in StandardPlugIn.Initialized)
                plugIn.OnBeginShutdown();
        }
        public static void OnMarkerDropped(MarkerEventArgs ea) {
            foreach(StandardPlugIn plugIn in StandardPlugIn.Initialized)
                plugIn.OnMarkerDropped(ea);
        }
        public static void OnMarkerCollected(MarkerEventArgs ea) {
            foreach(StandardPlugIn plugIn in StandardPlugIn.Initialized)
                plugIn.OnMarkerCollected(ea);
        }
        public static void OnFeatureInvoked(string category, string feature) {
        }
    }
}
