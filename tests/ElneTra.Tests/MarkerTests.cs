/*
 * Exercises the marker stack of MarkerEnginePlugIn through a fresh Host per test: dropping in each
 * style, collecting, swapping, removing and clearing, undo and redo, template markers, timed
 * markers, and how edits, formatting and reopening move or remove markers. Host.Markers lists the
 * stack top first as "Style line:column", adding the seconds left for a timed marker, and Render
 * gives what is drawn, so most tests compare both after each step. The timed tests rely on
 * Host.Wait pumping messages so that the engine's timer can tick. Several tests change the static
 * MarkerEnginePlugIn.Settings directly.
 */
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace ElneTra.Tests {
    public class MarkerTests : HostTests {
        [Fact]
        public void DropInEachStyle() {
            host.Drop(2, 5);
            host.Drop(3, 5, MarkerStyle.Transient);
            host.Drop(4, 5, MarkerStyle.System);
            IMarker invisible = host.Drop(5, 9, MarkerStyle.Invisible);
            // Dropping again where the top marker stands returns the marker already on top and
            // pushes nothing, so the stack holds four.
            Assert.Same(invisible, host.Drop(5, 9, MarkerStyle.Invisible));
            Assert.Equal("Invisible 5:9, System 4:5, Transient 3:5, Standard 2:5", host.Markers());
            string shown = host.Render();
            // Each drawn style has its own default colour: Standard red, Transient blue, System
            // light grey. Invisible markers are not drawn, and with no selection no line is drawn.
            Assert.Matches(@"2:5-2:5\s+polygon Red", shown);
            Assert.Matches(@"3:5-3:5\s+polygon Blue", shown);
            Assert.Matches(@"4:5-4:5\s+polygon LightGray", shown);
            Assert.DoesNotContain("5:9", shown);
            Assert.DoesNotContain("line", shown);
            // With markers disabled, Drop returns null and the stack keeps its four markers.
            MarkerEnginePlugIn.Settings.MarkersEnabled = false;
            Assert.Null(host.Drop(6, 5));
            Assert.Equal(4, host.Engine.Count);
        }

        [Fact]
        public void DropWithSelection() {
            host.View.Select(new SourcePoint(2, 5), new SourcePoint(3, 9));
            host.DropSelection(3, 9, 2, 5);
            string shown = host.Render();
            // The range prints the caret end first, 3:9-2:5, and the selection adds a line in the
            // marker's colour.
            Assert.Contains("Marker 3:9-2:5", shown);
            Assert.Contains("  line Red", shown);
        }

        [Fact]
        public void DropAndCollect() {
            host.View.Select(new SourcePoint(2, 5), new SourcePoint(3, 9));
            host.DropSelection(3, 9, 2, 5, MarkerStyle.Transient);
            host.Caret(1, 1);
            // Collect pops the transient marker and restores both the caret at 3:9 and the
            // selection anchor at 2:5; its beacon is a corner over the range, top end first, in
            // the marker's blue.
            Assert.True(host.Collect());
            Assert.Equal("3:9", host.At);
            Assert.Equal("2:5", host.View.Selection.AnchorSourcePoint.ToString());
            string printed = host.Printed();
            Assert.Contains("beacon corner at 2:5-3:9 Blue 700 ms", printed);
            Assert.Contains("hint \"Collect Marker\"", printed);
            Assert.DoesNotContain("Marker", host.Render());
            // When the beacon colour no longer matches the marker, the beacon takes the custom
            // colour, SlateBlue by default. The last Collect finds an empty stack, and the action
            // reports false.
            MarkerEnginePlugIn.Settings.BeaconColorMatchesMarker = false;
            host.Drop(4, 5);
            host.Caret(1, 1);
            host.Collect();
            Assert.Contains("beacon circle at 4:5 SlateBlue 700 ms", host.Printed());
            Assert.False(host.Collect());
        }

        [Fact]
        public void Swap() {
            host.Drop(2, 5);
            host.Caret(4, 9);
            // Swap sends the caret to the top marker and puts that marker where the caret stood,
            // 4:9, where it is then drawn.
            host.Engine.Swap();
            Assert.Equal("2:5", host.At);
            Assert.Contains("beacon circle at 2:5 Red", host.Printed());
            Assert.Equal("Standard 4:9", host.Markers());
            Assert.StartsWith("Marker 4:9-4:9", host.Render());
        }

        [Fact]
        public void Remove() {
            host.Drop(2, 5);
            host.Drop(3, 5);
            // Remove takes the marker it is given, here the top one at 3:5.
            host.Engine.Remove(host.Engine.Top);
            Assert.Equal("Standard 2:5", host.Markers());
            Assert.DoesNotContain("3:5", host.Render());
        }

        [Fact]
        public void ClearAll() {
            host.Drop(2, 5);
            host.Drop(3, 5, MarkerStyle.Transient);
            // The action reports true while there is something to clear and false once the stack
            // is empty.
            Assert.True(host.Invoke("MarkerClearAll"));
            Assert.Empty(host.Engine);
            Assert.Equal("", host.Render());
            Assert.False(host.Invoke("MarkerClearAll"));
        }

        [Fact]
        public void UndoAndRedoDrop() {
            host.Drop(3, 5, MarkerStyle.Transient);
            // Undo and Redo return the labels shown, and the redo brings the marker back in its
            // own style and place.
            Assert.Equal("Marker dropped", CodeRush.UndoStack.Undo());
            Assert.Empty(host.Engine);
            Assert.Equal("", host.Render());
            Assert.Equal("Marker removed", CodeRush.UndoStack.Redo());
            Assert.Equal("Transient 3:5", host.Markers());
            Assert.Matches(@"3:5-3:5\s+polygon Blue", host.Render());
            CodeRush.UndoStack.Undo();
            Assert.Empty(host.Engine);
        }

        [Fact]
        public void TemplateMarkers() {
            host.Caret(2, 5);
            // Expanded at 2:5, "f(" takes columns 5 and 6, so «Marker» lands at 2:7 and, after ",
            // ", «Marker(2)» lands at 2:9 as a transient marker with 2 seconds; «HardMarker» gives
            // a standard marker at 3:1. The first field is on top, so collecting visits the
            // markers in template order.
            CodeRush.TextExpansions.Expand("f(«Marker», «Marker(2)»);\n«HardMarker»");
            Assert.Equal("Transient 2:7, Transient 2:9 2 s, Standard 3:1", host.Markers());
            foreach(string place in new[] { "2:7", "2:9", "3:1" }) {
                host.Collect();
                Assert.Equal(place, host.At);
            }
        }

        [Fact]
        public void TemporalMarkerGoes() {
            host.Drop(2, 5);
            host.Drop(3, 5, MarkerStyle.Transient, 2);
            // At 1.5 s the 2-second marker still counts; by 3.5 s it has gone and only the
            // standard marker is left.
            Host.Wait(1.5);
            Assert.Equal(2, host.Engine.Count);
            Host.Wait(2);
            Assert.Equal("Standard 2:5", host.Markers());
            Assert.DoesNotContain("3:5", host.Render());
        }

        [Fact]
        public void EditsMoveAndRemoveMarkers() {
            host.Drop(2, 5);
            host.Drop(3, 5, MarkerStyle.Transient);
            host.Caret(1, 1);
            // Inserting two line breaks at 1:1 moves both markers two lines down: 2:5 to 4:5 and
            // 3:5 to 5:5.
            host.Edit(1, 1, 1, 1, "\n\n");
            Assert.Equal("Transient 5:5, Standard 4:5", host.Markers());
            Assert.Contains("Marker 5:5-5:5", host.Render());
            host.Edit(4, 1, 6, 1, "");
            Assert.Equal("Standard 4:1", host.Markers());
        }

        [Fact]
        public void FormatResetsVirtualSpaces() {
            host.Edit(2, 1, 2, 5, "\t");
            host.Drop(2, 12, MarkerStyle.Transient);
            CodeRush.Documents.Format(host.Document);
            Assert.Equal("    int x;", host.Document.Lines[1]);
            Assert.Equal("Transient 2:11", host.Markers());
            Assert.StartsWith("Marker 2:11-2:11", host.Render());
        }

        [Fact]
        public void ReopenKeepsMarkers() {
            host.Drop(3, 5);
            CodeRush.Documents.Close(host.Document);
            // Closing the file detaches the marker from its document without popping it.
            Assert.Null(host.Engine.Top.TextDocument);
            CodeRush.Documents.Open(host.Document.FullName);
            Assert.StartsWith("Marker 3:5-3:5", host.Render());
        }

        [Fact]
        public void CountTopIndexerAndEnumeration() {
            IMarker first = host.Drop(2, 5), second = host.Drop(3, 5), third = host.Drop(4, 5);
            Assert.Equal(3, host.Engine.Count);
            Assert.Same(third, host.Engine.Top);
            // Index 0 is the top, the last marker dropped, and enumeration runs from top to
            // bottom.
            Assert.Same(third, host.Engine[0]);
            Assert.Same(first, host.Engine[2]);
            Assert.Equal(new[] { third, second, first }, host.Engine.Cast<IMarker>());
        }

        [Fact]
        public void CollectUsesActiveViewWhenAsked() {
            TextView first = host.View;
            host.Drop(2, 5);
            // By default the collect returns to the view the marker was dropped in, first, even
            // with a second view of the same file open.
            TextView second = CodeRush.Documents.Open(host.Document.FullName).ActiveView;
            host.Collect();
            Assert.Same(first, host.View);
            // With the option on, the collect uses the active view, second, instead.
            MarkerEnginePlugIn.Settings.UseActiveViewForMarkerCollect = true;
            host.Drop(3, 5);
            second.Activate();
            host.Collect();
            Assert.Same(second, host.View);
            Assert.Equal("3:5", host.At);
            host.Drop(4, 5);
            // Once Other.cs is active, the collect still ends in second, the view where the 4:5
            // marker was dropped, not in the other file's view.
            CodeRush.Documents.Open("Other.cs");
            host.Collect();
            Assert.Same(second, host.View);
        }

        // Dropping where the top marker stands keeps one; under another marker or with another anchor, it pushes.
        [Fact]
        public void OnlyTheTopIsKept() {
            host.Drop(2, 5);
            host.Drop(3, 5);
            // The second drop at 2:5 pushes because the top is then 3:5. The first selection drop
            // pushes because the top has no such anchor, its repeat returns the same marker, and
            // the new anchor 1:1 pushes again: five in all.
            host.Drop(2, 5);
            ISelectionMarker selection = host.DropSelection(2, 5, 2, 1);
            Assert.Same(selection, host.DropSelection(2, 5, 2, 1));
            host.DropSelection(2, 5, 1, 1);
            Assert.Equal(5, host.Engine.Count);
        }

        [Fact]
        public void EmptyStackDoesNothing() {
            Assert.Null(host.Engine.Top);
            // Remove given the null top throws nothing, and Swap and Collect return null.
            host.Engine.Remove(host.Engine.Top);
            Assert.Null(host.Engine.Swap());
            Assert.Null(host.Engine.Collect());
            Assert.Empty(host.Engine);
        }

        // Each temporal marker goes after its own seconds, though another went before it.
        [Fact]
        public void TemporalMarkersGoInTurn() {
            host.Drop(2, 5, MarkerStyle.Transient, 1);
            host.Drop(3, 5, MarkerStyle.Transient, 3);
            // At 2.5 s only the 1-second marker has gone; by 5 s the 3-second one has gone too.
            Host.Wait(2.5);
            Assert.Single(host.Engine);
            Host.Wait(2.5);
            Assert.Empty(host.Engine);
        }

        // A transient marker goes when its line or its anchor's line is deleted, or when its line is edited at the caret.
        [Fact]
        public void DeletionRules() {
            host.Drop(3, 5, MarkerStyle.Transient);
            host.Caret(1, 1);
            host.Edit(2, 1, 3, 1, "");
            host.Edit(2, 1, 2, 3, "");
            Assert.Equal("Transient 2:3", host.Markers());
            host.Caret(2, 8);
            host.Edit(2, 7, 2, 8, "");
            Assert.Empty(host.Engine);
            host.DropSelection(4, 3, 3, 5, MarkerStyle.Transient);
            host.Caret(1, 1);
            host.Edit(3, 1, 4, 1, "");
            Assert.Empty(host.Engine);
        }

        // Text typed on a transient marker's line removes it only at the caret, and never while a template expands.
        [Fact]
        public void InsertionRules() {
            host.Drop(2, 5, MarkerStyle.Transient);
            host.Caret(1, 1);
            host.Edit(2, 1, 2, 1, "ab");
            Assert.Equal("Transient 2:7", host.Markers());
            host.Caret(2, 1);
            CodeRush.TextExpansions.Expand("ab");
            Assert.Equal("Transient 2:9", host.Markers());
            // The same plain insert made after the expansion removes it.
            host.Edit(2, 1, 2, 1, "ab");
            Assert.Empty(host.Engine);
        }
    }
}
