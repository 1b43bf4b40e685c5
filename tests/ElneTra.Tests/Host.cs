using System;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElneTra.Tests {
    // Plays the IDE as examples/Host does: starts the plug-in as DXCore does, opens a document, and collects what the stand-in prints.
    public class Host : IDisposable {
        static Host() {
            // Keeps the stored bookmarks of the tests out of the user's application-data folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "ElneTra.Tests." + Guid.NewGuid().ToString("N")));
        }
        public readonly MarkerEnginePlugIn Engine = new MarkerEnginePlugIn();
        public readonly StringWriter Output = new StringWriter();
        public readonly TextDocument Document;

        public Host(string text = "class A {\n    int x;\n    int y;\n    void M() {\n        x = 1;\n    }\n}") {
            CodeRush.Output = Output;
            Engine.InitializePlugIn();
            EventNexus.OnDXCoreLoaded();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cs");
            File.WriteAllText(path, text);
            Document = CodeRush.Documents.Open(path);
        }
        public TextView View { get { return CodeRush.TextViews.Active; } }
        public void Caret(int line, int column) {
            View.MoveCaret(new SourcePoint(line, column));
        }
        public string Render() {
            Output.GetStringBuilder().Clear();
            View.Render();
            return Output.ToString();
        }
        public void Dispose() {
            foreach(TextDocument document in CodeRush.Documents.AllTextDocuments)
                CodeRush.Documents.Close(document);
            Engine.Bookmarks.Clear();
            EventNexus.OnBeginShutdown();
            Engine.FinalizePlugIn();
        }
    }

    public class MarkerTests {
        [Fact]
        public void DropAndCollect() {
            using(Host host = new Host()) {
                host.Caret(3, 5);
                host.Engine.Drop(host.Document, 3, 5, MarkerStyle.Standard, 0, false, true);
                Assert.Contains("polygon Red", host.Render());
                host.Caret(1, 1);
                Assert.True(DevExpress.CodeRush.Core.Action.Find("MarkerCollect").Invoke());
                Assert.Equal(new SourcePoint(3, 5), host.View.Caret.SourcePoint);
                Assert.Contains("beacon circle at 3:5 Red", host.Output.ToString());
                Assert.DoesNotContain("polygon", host.Render());
            }
        }
    }
}
