using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ElneTra.Tests {
    // Plays the IDE as examples/Host does: starts the plug-in as DXCore does, opens a document, collects what the stand-in prints.
    public class Host : IDisposable {
        /// <summary>
        /// Runs once, before the first host is built; the GUID gives each test run a folder of its
        /// own.
        /// </summary>
        static Host() {
            // Keeps the stored bookmarks of the tests out of the user's application-data folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "ElneTra.Tests." + Guid.NewGuid().ToString("N")));
        }
        public readonly MarkerEnginePlugIn Engine = new MarkerEnginePlugIn();
        public readonly StringWriter Output = new StringWriter();
        public readonly TextDocument Document;

        public Host() {
            // Output is routed before the plug-in starts, so whatever it prints while starting is
            // captured too.
            CodeRush.Output = Output;
            Engine.InitializePlugIn();
            EventNexus.OnDXCoreLoaded();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cs");
            File.WriteAllText(path, "class A {\n    int x;\n    int y;\n    void M() {\n        x = 1;\n    }\n}");
            Document = CodeRush.Documents.Open(path);
        }
        public TextView View { get { return CodeRush.TextViews.Active; } }
        public string At { get { return View.Caret.SourcePoint.ToString(); } }
        public void Caret(int line, int column) {
            View.MoveCaret(new SourcePoint(line, column));
        }
        // The host's "drop", at the caret put there first.
        public IMarker Drop(int line, int column, MarkerStyle style = MarkerStyle.Standard, int seconds = 0) {
            Caret(line, column);
            return Engine.Drop(Document, line, column, style, seconds, false, true);
        }
        /// <summary>
        /// Leaves the caret where it is; tests that need a selection set it on the view first.
        /// </summary>
        public ISelectionMarker DropSelection(int line, int column, int anchorLine, int anchorColumn, MarkerStyle style = MarkerStyle.Standard) {
            return Engine.DropSelection(Document, line, column, anchorLine, anchorColumn, style, 0, false, true);
        }
        public void Toggle(string name, int line, int column) {
            Engine.ToggleBookmark(name, Document, line, column);
        }
        public bool Collect() {
            return Invoke("MarkerCollect");
        }
        public bool Invoke(string action) {
            return DevExpress.CodeRush.Core.Action.Find(action).Invoke();
        }
        public void Edit(int line, int column, int endLine, int endColumn, string text) {
            Document.Replace(new SourceRange(line, column, endLine, endColumn), text);
        }
        // The stack, top first, as the host's "markers" lists it.
        public string Markers() {
            return string.Join(", ", Engine.Cast<IMarker>().Select(m => m.Style + " " + m.Line + ":" + m.Column + (m.Temporal ? " " + m.SecondsRemaining + " s" : "")));
        }
        public string Bookmarks() {
            return string.Join(", ", Engine.Bookmarks.Cast<Bookmark>().Select(b => b.IndexName + " " + b.Line + ":" + b.Column));
        }
        // What the stand-in printed since the last call.
        public string Printed() {
            string printed = Output.ToString();
            Output.GetStringBuilder().Clear();
            return printed;
        }
        /// <summary>
        /// Clears earlier output first, so that only the rendering is returned.
        /// </summary>
        public string Render() {
            Printed();
            View.Render();
            return Printed();
        }
        // The host's "wait": pumps the messages, so that the engine's timer ticks.
        public static void Wait(double seconds) {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while(DateTime.Now < end) {
                Application.DoEvents();
                // The 20 ms sleep keeps the loop from spinning; a tick can be seen up to that much
                // late.
                Thread.Sleep(20);
            }
        }
        // Quits (the bookmarks are stored) and starts again (they are read back).
        public void Restart() {
            EventNexus.OnBeginShutdown();
            // The static collection would otherwise outlive the restart, and the bookmarks would
            // come from memory rather than from storage. The field name must match the plug-in's
            // private field.
            typeof(MarkerEnginePlugIn).GetField("_BookmarksCollection", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            EventNexus.OnDXCoreLoaded();
        }
        public void Dispose() {
            foreach(TextDocument document in CodeRush.Documents.AllTextDocuments)
                CodeRush.Documents.Close(document);
            // Cleared before the shutdown, so that no bookmarks are stored for the next host; the
            // file is deleted afterwards as well.
            Engine.Bookmarks.Clear();
            EventNexus.OnBeginShutdown();
            Engine.FinalizePlugIn();
            // FinalizePlugIn lets the engine's settings go; the stored bookmarks and options go back to none and defaults.
            File.Delete(BookmarkCollection.StoredBookmarksFile);
            // A new Settings holds the defaults, since its constructor resets them; tests that
            // change MarkerEnginePlugIn.Settings rely on this to leave nothing behind.
            new Settings().Store(OptMarkers.Storage);
        }
    }

    // Each test gets a host of its own.
    public abstract class HostTests : IDisposable {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so every test gets
        /// a fresh host; tests run one at a time because all hosts share the static CodeRush state.
        /// </summary>
        protected readonly Host host = new Host();
        public void Dispose() {
            host.Dispose();
        }
    }
}
