// The host program: plays Visual Studio with DXCore loaded (the stand-in in stubs/), driven by typed commands.
using System;
using System.Threading;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using ElneTra;

namespace Host {
    static class Program {
        /// <summary>
        /// Each entry between " | " starts with its command word, and UsageOf depends on that
        /// layout. A new command needs an entry in the same form, or a bad argument prints the
        /// whole list instead of that command's usage.
        /// </summary>
        const string Usage = "open PATH | close | caret LINE COL | select ANCHORLINE ANCHORCOL LINE COL | type TEXT | delete LINE COL LINE COL | format"
            + " | drop [standard|transient|system|invisible] [SECONDS] | collect | swap | remove | clear | expand TEMPLATE | undo | redo | wait SECONDS"
            + " | bookmark [NAME] | goto NAME | next | prev | unbookmark [NAME] | options | show | markers | quit";

        /// <summary>
        /// Windows Forms calls such as Application.DoEvents in the wait command expect a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main() {
            // The plug-in is initialized before the loaded event is raised, and it is finalized
            // only after the shutdown event.
            MarkerEnginePlugIn plugIn = new MarkerEnginePlugIn();
            plugIn.InitializePlugIn();
            EventNexus.OnDXCoreLoaded();
            Console.WriteLine("ElneTra loaded; type a command ('help' lists them), 'quit' ends.");
            string line;
            // Input ends at end of stream, when ReadLine gives null, or at a line that is "quit"
            // once trimmed.
            while((line = Console.ReadLine()) != null && line.Trim() != "quit") {
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if(words.Length == 0)
                    continue;
                try {
                    Run(plugIn, words, line.Trim());
                }
                catch(Exception e) when(e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
                    Console.WriteLine(UsageOf(words[0]));
                }
            }
            EventNexus.OnBeginShutdown();
            plugIn.FinalizePlugIn();
        }

        static void Run(MarkerEnginePlugIn engine, string[] words, string line) {
            TextView view = CodeRush.TextViews.Active;
            // The text after the command word keeps its inner spaces, and a literal \n becomes a
            // line break. For example, "type a  b\nc" gives "a  b", a newline, then "c", while
            // words has only three entries.
            string rest = line.Substring(words[0].Length).Trim().Replace("\\n", "\n");
            // Without an active view only open, wait, markers and options run. "help" gets the
            // command list here, and with a view open it reaches the default case, which prints
            // the same list.
            if(view == null && words[0] != "open" && words[0] != "wait" && words[0] != "markers" && words[0] != "options") {
                Console.WriteLine(words[0] == "help" ? "commands: " + Usage : "no document is open: open PATH first");
                return;
            }
            switch(words[0]) {
                case "open":
                    TextDocument opened = CodeRush.Documents.Open(rest);
                    Console.WriteLine("opened {0} ({1} lines)", opened.FullName, opened.Lines.Count);
                    break;
                case "close":
                    CodeRush.Documents.Close(view.TextDocument);
                    break;
                case "caret":
                    view.MoveCaret(Point(words, 1));
                    break;
                case "select":
                    view.Select(Point(words, 1), Point(words, 3));
                    break;
                case "type":
                    // The text replaces the range from the selection anchor to the caret, so a
                    // selection is overwritten by what is typed.
                    view.TextDocument.Replace(new SourceRange(view.Selection.AnchorSourcePoint, view.Caret.SourcePoint), rest);
                    break;
                case "delete":
                    view.TextDocument.Replace(new SourceRange(Point(words, 1), Point(words, 3)), string.Empty);
                    break;
                case "format":
                    CodeRush.Documents.Format(view.TextDocument);
                    break;
                case "drop":
                    Drop(engine, view, words);
                    break;
                case "collect":
                    // Collecting goes through the action registered under this name rather than
                    // through the engine directly; a false result means the action did nothing.
                    if(!DevExpress.CodeRush.Core.Action.Find("MarkerCollect").Invoke())
                        Console.WriteLine("no marker to collect");
                    break;
                case "swap":
                    Console.WriteLine(engine.Swap() == null ? "no marker to swap" : "swapped");
                    break;
                case "remove":
                    engine.Remove(engine.Top);
                    break;
                case "clear":
                    if(!DevExpress.CodeRush.Core.Action.Find("MarkerClearAll").Invoke())
                        Console.WriteLine("no markers to clear");
                    break;
                case "expand":
                    CodeRush.TextExpansions.Expand(rest);
                    break;
                case "undo":
                    Console.WriteLine("undo: {0}", CodeRush.UndoStack.Undo() ?? "nothing to undo");
                    break;
                case "redo":
                    Console.WriteLine("redo: {0}", CodeRush.UndoStack.Redo() ?? "nothing to redo");
                    break;
                case "wait":
                    // Windows messages are processed every 20 ms until the time is up, so work
                    // that depends on the message loop can run during the wait; a single Sleep
                    // would block it.
                    DateTime end = DateTime.Now.AddSeconds(double.Parse(words[1]));
                    while(DateTime.Now < end) {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    break;
                case "bookmark":
                    SourcePoint caret = view.Caret.SourcePoint;
                    // With a name, the named bookmark at the caret is toggled; without one, a
                    // bookmark is added at the caret.
                    if(words.Length > 1)
                        engine.ToggleBookmark(words[1], view.TextDocument, caret.Line, caret.Offset);
                    else
                        engine.AddBookmark(view.TextDocument, caret.Line, caret.Offset);
                    break;
                case "goto":
                    engine.GotoBookmark(words[1]);
                    break;
                case "next":
                    engine.GotoNextBookmark();
                    break;
                case "prev":
                    engine.GotoPreviousBookmark();
                    break;
                case "unbookmark":
                    // With no name given, an empty string is passed on.
                    engine.RemoveBookmark(words.Length > 1 ? words[1] : string.Empty);
                    break;
                case "options":
                    Console.WriteLine("options: {0}", new OptMarkers().ShowDialog());
                    break;
                case "show":
                    Show(view);
                    break;
                case "markers":
                    Console.WriteLine("stack, top first: {0}", engine.Count);
                    // Markers are listed from the top of the stack, and temporal markers also show
                    // their remaining seconds.
                    foreach(IMarker marker in engine)
                        Console.WriteLine("  {0} {1}:{2} {3}{4}", marker.Style, marker.Line, marker.Column, marker.FileName, marker.Temporal ? " " + marker.SecondsRemaining + " s" : "");
                    Console.WriteLine("bookmarks: {0}", engine.Bookmarks.Count);
                    foreach(Bookmark bookmark in engine.Bookmarks)
                        Console.WriteLine("  {0} {1}:{2} {3}", bookmark.IndexName, bookmark.Line, bookmark.Column, bookmark.FileName);
                    break;
                default:
                    Console.WriteLine("commands: " + Usage);
                    break;
            }
        }

        /// <summary>
        /// The command is matched against the first word of each usage entry. For example, "drop"
        /// finds "drop [standard|transient|system|invisible] [SECONDS]"; an unknown command, or
        /// help, which has no entry, gets the full list.
        /// </summary>
        static string UsageOf(string command) {
            foreach(string usage in Usage.Split(new[] { " | " }, StringSplitOptions.None))
                if(usage.Split(' ')[0] == command)
                    return "usage: " + usage;
            return "commands: " + Usage;
        }

        /// <summary>
        /// Reads a line and a column from two adjacent words; for example, in "select 2 1 4 5",
        /// index 1 gives (2,1) and index 3 gives (4,5).
        /// </summary>
        static SourcePoint Point(string[] words, int index) {
            return new SourcePoint(int.Parse(words[index]), int.Parse(words[index + 1]));
        }

        /// <summary>
        /// The words after "drop" can come in any order. A number sets the life span in seconds
        /// (the last number wins), and any other word must name a MarkerStyle, matched
        /// case-insensitively. Bookmark is a valid style but is refused here, since bookmarks are
        /// set with the bookmark command. For example, "drop 5 transient" gives a Transient marker
        /// with 5 seconds.
        /// </summary>
        static void Drop(MarkerEnginePlugIn engine, TextView view, string[] words) {
            MarkerStyle style = MarkerStyle.Standard;
            int seconds = 0;
            foreach(string word in new ArraySegment<string>(words, 1, words.Length - 1)) {
                int number;
                if(int.TryParse(word, out number)) {
                    seconds = number;
                    continue;
                }
                if(word == "bookmark" || !Enum.TryParse(word, true, out style))
                    throw new FormatException();
            }
            SourcePoint caret = view.Caret.SourcePoint, anchor = view.Selection.AnchorSourcePoint;
            // With a selection, the marker records both the caret and the anchor; without one,
            // only the caret.
            IMarker marker = view.Selection.Exists
                ? engine.DropSelection(view.TextDocument, caret.Line, caret.Offset, anchor.Line, anchor.Offset, style, seconds, false, true)
                : engine.Drop(view.TextDocument, caret.Line, caret.Offset, style, seconds, false, true);
            Console.WriteLine(marker == null ? "no marker dropped" : string.Format("{0} marker at {1}:{2}, {3} on the stack", marker.Style, marker.Line, marker.Column, engine.Count));
        }

        /// <summary>
        /// Prints the file name, the caret and any selection anchor, then every line numbered from
        /// 1 with "&gt;" on the caret line. After that the view is asked to render.
        /// </summary>
        static void Show(TextView view) {
            TextDocument document = view.TextDocument;
            Console.WriteLine("{0}, caret {1}{2}", document.FullName, view.Caret.SourcePoint,
                view.Selection.Exists ? ", selection from " + view.Selection.AnchorSourcePoint : "");
            for(int index = 0; index < document.Lines.Count; index++)
                Console.WriteLine("{0}{1,4}| {2}", index + 1 == view.Caret.SourcePoint.Line ? ">" : " ", index + 1, document.Lines[index]);
            view.Render();
        }
    }
}
