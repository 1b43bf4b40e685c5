// Stand-in for DXCore: the CodeRush services that the plug-in calls, and what the IDE does through them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
    public static class CodeRush {
        // Where the stand-in prints what it shows: beacons, hints and rendered adornments.
        public static TextWriter Output = Console.Out;
        public static readonly DocumentServices Documents = new DocumentServices();
        public static readonly TextViewServices TextViews = new TextViewServices();
        public static readonly UndoStackServices UndoStack = new UndoStackServices();
        public static readonly InterfaceServices Interfaces = new InterfaceServices();
        public static readonly MarkerServices Markers = new MarkerServices();
        public static readonly TextExpansionServices TextExpansions = new TextExpansionServices();
        public static readonly OptionsServices Options = new OptionsServices();
        public static readonly VSSettingsServices VSSettings = new VSSettingsServices();
        public static readonly CaretServices Caret = new CaretServices();
        public static readonly KeyServices Key = new KeyServices();
    }

    public class DocumentServices {
        private readonly List<TextDocument> _Documents = new List<TextDocument>();
        public TextDocument ActiveTextDocument { get { return CodeRush.TextViews.Active != null ? CodeRush.TextViews.Active.TextDocument : null; } }
        public TextDocument[] AllTextDocuments { get { return _Documents.ToArray(); } }
        public bool Formatting { get; private set; }
        public Document Get(string fullName) {
            return _Documents.Find(document => string.Equals(document.FullName, fullName, StringComparison.OrdinalIgnoreCase));
        }
        // Opens the file (empty when it does not exist yet) in a new view, or a further view of it when it is open.
        public TextDocument Open(string path) {
            string fullName = Path.GetFullPath(path);
            TextDocument document = Get(fullName) as TextDocument;
            bool opened = document == null;
            if(opened) {
                document = new TextDocument(fullName, File.Exists(fullName) ? File.ReadAllText(fullName) : string.Empty);
                _Documents.Add(document);
            }
            TextView view = new TextView(document);
            document.Views.Add(view);
            if(opened)
                foreach(StandardPlugIn plugIn in StandardPlugIn.Initialized)
                    plugIn.OnDocumentOpened(new DocumentEventArgs(document));
            view.Activate();
            return document;
        }
        public void Close(TextDocument document) {
            foreach(StandardPlugIn plugIn in StandardPlugIn.Initialized)
                plugIn.OnDocumentClosing(new DocumentEventArgs(document));
            _Documents.Remove(document);
            if(ActiveTextDocument == document)
                CodeRush.TextViews.Activate(_Documents.Count > 0 ? _Documents[_Documents.Count - 1].ActiveView : null);
        }
        // Formats the document: each leading tab becomes four spaces.
        public void Format(TextDocument document) {
            Formatting = true;
            try {
                for(int line = 1; line <= document.Lines.Count; line++) {
                    string text = document.Lines[line - 1];
                    int indent = text.Length - text.TrimStart(' ', '\t').Length;
                    string formatted = text.Substring(0, indent).Replace("\t", "    ");
                    if(formatted != text.Substring(0, indent))
                        document.Replace(new SourceRange(line, 1, line, indent + 1), formatted);
                }
            }
            finally {
                Formatting = false;
            }
        }
    }

    public class TextViewServices {
        public TextView Active { get; private set; }
        public TextViewPosition SavePosition(TextView view) {
            return view != null ? new TextViewPosition(view) : null;
        }
        public void Activate(TextView view) {
            TextView old = Active;
            if(old == view)
                return;
            Active = view;
            if(view != null)
                view.TextDocument.ActiveView = view;
            if(old != null)
                foreach(StandardPlugIn plugIn in StandardPlugIn.Initialized)
                    plugIn.OnTextViewDeactivated(new TextViewEventArgs(old));
            TextDocument oldDocument = old != null ? old.TextDocument : null;
            TextDocument document = view != null ? view.TextDocument : null;
            if(oldDocument == document)
                return;
            foreach(StandardPlugIn plugIn in StandardPlugIn.Initialized) {
                if(oldDocument != null)
                    plugIn.OnTextDocumentDeactivated(new TextDocumentEventArgs(oldDocument));
                if(document != null)
                    plugIn.OnTextDocumentActivated(new TextDocumentEventArgs(document));
            }
        }
    }

    public class UndoStackServices {
        private readonly Stack<UndoUnit> _Undo = new Stack<UndoUnit>(), _Redo = new Stack<UndoUnit>();
        public void Add(UndoUnit unit) {
            _Undo.Push(unit);
            _Redo.Clear();
        }
        // Executes the top unit and keeps its reverse for redo; the unit's description, or null when there is none.
        public string Undo() {
            return Run(_Undo, _Redo);
        }
        public string Redo() {
            return Run(_Redo, _Undo);
        }
        private static string Run(Stack<UndoUnit> from, Stack<UndoUnit> to) {
            if(from.Count == 0)
                return null;
            UndoUnit unit = from.Pop();
            unit.Execute();
            to.Push(unit.ReverseUnit());
            return unit.Description;
        }
    }

    public class InterfaceServices {
        public IMarkerEngine MarkerEngine { get; private set; }
        public void RegisterMarkerEngine(IMarkerEngine engine) {
            MarkerEngine = engine;
        }
        public void UnregisterMarkerEngine() {
            MarkerEngine = null;
        }
    }

    public class MarkerServices {
        // Drops a standard marker at the active view's caret, with its selection.
        public ISelectionMarker DropSelection() {
            TextView view = CodeRush.TextViews.Active;
            IMarkerEngine engine = CodeRush.Interfaces.MarkerEngine;
            if(view == null || engine == null)
                return null;
            SourcePoint caret = view.Caret.SourcePoint, anchor = view.Selection.AnchorSourcePoint;
            return engine.DropSelection(view.TextDocument, caret.Line, caret.Offset, anchor.Line, anchor.Offset, MarkerStyle.Standard, 0, false, true);
        }
    }

    public class TextExpansionServices {
        private static readonly Regex _Command = new Regex(@"«(\w+)(?:\((.*?)\))?»");
        public bool IsExpanding { get; private set; }
        // Expands the template at the active view's caret: the text without its «Name» or «Name(arg)» commands goes in
        // at once; then each command's Execute at its place, in order; BeforeExpand and AfterExpand once a command.
        public void Expand(string template) {
            TextView view = CodeRush.TextViews.Active;
            if(view == null)
                return;
            SourcePoint start = view.Caret.SourcePoint;
            List<TextCommand> commands = new List<TextCommand>();
            List<KeyValuePair<Match, SourcePoint>> places = new List<KeyValuePair<Match, SourcePoint>>();
            string text = string.Empty;
            int last = 0;
            foreach(Match match in _Command.Matches(template)) {
                text += template.Substring(last, match.Index - last);
                last = match.Index + match.Length;
                TextCommand command = TextCommand.Find(match.Groups[1].Value);
                if(command == null)
                    continue;
                if(!commands.Contains(command))
                    commands.Add(command);
                string[] lines = text.Split('\n');
                int offset = lines.Length == 1 ? start.Offset + text.Length : lines[lines.Length - 1].Length + 1;
                places.Add(new KeyValuePair<Match, SourcePoint>(match, new SourcePoint(start.Line + lines.Length - 1, offset)));
            }
            text += template.Substring(last);
            Dictionary<string, SourcePoint> positions = new Dictionary<string, SourcePoint>();
            IsExpanding = true;
            try {
                foreach(TextCommand command in commands)
                    command.OnBeforeExpand(new BeforeTextExpansionEventArgs());
                view.TextDocument.Replace(new SourceRange(start, start), text);
                foreach(KeyValuePair<Match, SourcePoint> place in places) {
                    TextCommand command = TextCommand.Find(place.Key.Groups[1].Value);
                    if(command.Parameters.Count > 0)
                        command.Parameters[0].Value = place.Key.Groups[2].Success ? place.Key.Groups[2].Value : null;
                    command.OnExecute(new ExecuteTextCommandEventArgs(view, place.Value, positions));
                }
                foreach(TextCommand command in commands)
                    command.OnAfterExpand(new AfterTextExpansionEventArgs(view.TextDocument, positions));
            }
            finally {
                IsExpanding = false;
            }
        }
    }

    public class VSSettingsServices {
        /// <summary>
        /// These are fixed at white and black here, whereas Visual Studio's editor colours follow
        /// the user's colour settings.
        /// </summary>
        public System.Drawing.Color BackgroundColor { get { return System.Drawing.Color.White; } }
        public VSSettingsItem PlainText { get { return new VSSettingsItem(); } }
    }
    public class VSSettingsItem {
        public System.Drawing.Color ForegroundColor { get { return System.Drawing.Color.Black; } }
    }
    public class CaretServices {
        // The stand-in's editor has no snippet fields.
        public bool InCodeSnippetField() {
            return false;
        }
    }
    public class KeyServices {
        public bool SendShortcutToIDE { get; set; }
    }
}
