/*
 * Checks the named bookmarks of MarkerEnginePlugIn through a fresh Host per test, which opens a
 * seven-line class file so that places such as 2:5 (the "int" of "int x;") and 4:9 exist. Each
 * test sets bookmarks with Toggle or AddBookmark and then reads them back in one of three ways: as
 * "name line:column" pairs through Host.Bookmarks, as drawn text through Host.Render, or as
 * beacons through Host.Printed. Render and Printed both clear the collected output, so each check
 * sees only what was printed after the last read. Restart sets the engine's static bookmark
 * collection to null between shutdown and load, so any bookmark seen afterwards has been read back
 * from storage.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace ElneTra.Tests {
    public class BookmarkTests : HostTests {
        [Fact]
        public void AddBookmark() {
            // AddBookmark picks the names itself: the first gets "1" and the second "2", drawn as
            // the string beside a polygon in the default bookmark colour #FFE08900.
            host.Engine.AddBookmark(host.Document, 2, 5);
            host.Engine.AddBookmark(host.Document, 3, 5);
            string shown = host.Render();
            Assert.Matches("Bookmark 2:5-2:5\\s+polygon #FFE08900.*\\s+string \"1\"", shown);
            Assert.Matches("Bookmark 3:5-3:5\\s+polygon.*\\s+string \"2\"", shown);
            // Once "1" is removed its name is free again, so the bookmark at 4:5 takes "1"; the
            // list keeps the order of adding, so "2" still comes first.
            host.Engine.RemoveBookmark("1");
            host.Engine.AddBookmark(host.Document, 4, 5);
            Assert.Equal("2 3:5, 1 4:5", host.Bookmarks());
        }

        [Fact]
        public void ToggleBookmark() {
            // Toggling the same name at the same place twice first adds the bookmark and then
            // removes it.
            host.Toggle("5", 2, 5);
            Assert.Equal("5 2:5", host.Bookmarks());
            host.Toggle("5", 2, 5);
            Assert.Equal("", host.Bookmarks());
            // With a selection from 2:5 to the caret at 3:9 the bookmark keeps both ends, printed
            // caret end first as 3:9-2:5, and a line is drawn between them.
            host.View.Select(new SourcePoint(2, 5), new SourcePoint(3, 9));
            host.Toggle("6", 3, 9);
            string shown = host.Render();
            Assert.Contains("Bookmark 3:9-2:5", shown);
            Assert.Contains("  line", shown);
            // Neither the second toggle of "6" nor a toggle with an empty name may leave a
            // bookmark or any drawing behind.
            host.Toggle("6", 3, 9);
            host.Toggle("", 3, 9);
            Assert.Equal("", host.Bookmarks());
            Assert.Equal("", host.Render());
        }

        [Fact]
        public void GotoBookmarks() {
            host.Toggle("1", 2, 5);
            host.Toggle("2", 4, 9);
            host.Caret(1, 1);
            // Going to a bookmark moves the caret there and shows a circle beacon in the bookmark
            // colour for the default 700 ms.
            host.Engine.GotoBookmark("1");
            Assert.Equal("2:5", host.At);
            Assert.Contains("beacon circle at 2:5 #FFE08900 700 ms", host.Printed());
            // Next and previous follow the list order, "1" then "2", and moving about changes no
            // bookmark.
            host.Engine.GotoNextBookmark();
            Assert.Equal("4:9", host.At);
            host.Engine.GotoPreviousBookmark();
            Assert.Equal("2:5", host.At);
            Assert.Equal("1 2:5, 2 4:9", host.Bookmarks());
        }

        [Fact]
        public void RemoveBookmark() {
            host.Toggle("1", 2, 5);
            host.Toggle("2", 4, 9);
            host.Engine.RemoveBookmark("1");
            Assert.Equal("2 4:9", host.Bookmarks());
            // The removed name must be gone from the drawing as well as from the list.
            Assert.DoesNotContain("\"1\"", host.Render());
        }

        [Fact]
        public void BookmarksOutliveRestart() {
            host.Toggle("4", 3, 5);
            // Closing first means the restart finds the file closed, so the read-back bookmark has
            // no TextDocument until the file is opened again, and then it is drawn once more.
            CodeRush.Documents.Close(host.Document);
            host.Restart();
            Assert.Equal("4 3:5", host.Bookmarks());
            Assert.Null(host.Engine.Bookmarks["4"].TextDocument);
            CodeRush.Documents.Open(host.Document.FullName);
            Assert.Matches("Bookmark 3:5-3:5\\s+polygon.*\\s+string \"4\"", host.Render());
        }

        [Fact]
        public void ReopenKeepsBookmarks() {
            host.Toggle("1", 3, 5);
            CodeRush.Documents.Close(host.Document);
            // Closing the file detaches the bookmark from its document without removing it.
            Assert.Null(host.Engine.Bookmarks["1"].TextDocument);
            CodeRush.Documents.Open(host.Document.FullName);
            Assert.Matches("Bookmark 3:5-3:5\\s+polygon.*\\s+string \"1\"", host.Render());
        }

        // The same name elsewhere moves a bookmark; another name at the same place takes the bookmark there away.
        [Fact]
        public void ToggleRules() {
            host.Toggle("1", 2, 5);
            host.Toggle("1", 4, 9);
            Assert.Equal("1 4:9", host.Bookmarks());
            // Toggling "2" at 4:9, where "1" stands, removes "1" and adds nothing, so the list
            // ends empty.
            host.Toggle("2", 4, 9);
            Assert.Equal("", host.Bookmarks());
        }

        // Past the ends, next and previous stay; with no current bookmark they go to the first; unknown names go nowhere.
        [Fact]
        public void NextAndPreviousAtTheEnds() {
            host.Toggle("1", 2, 5);
            host.Toggle("2", 4, 9);
            host.Caret(1, 1);
            host.Engine.GotoNextBookmark();
            host.Engine.GotoBookmark("3");
            host.Engine.GotoBookmark("");
            // The assertion expects the caret at 1:1 after these three calls.
            Assert.Equal("1:1", host.At);
            host.Engine.GotoBookmark("1");
            // Printed here throws away the beacon of going to "1", so the later empty check covers
            // only what the previous call printed at the first bookmark: nothing, since the caret
            // stays put.
            host.Printed();
            host.Engine.GotoPreviousBookmark();
            Assert.Equal("2:5", host.At);
            Assert.Equal("", host.Printed());
            // Toggling "1" at its own place removes it, so the previous call lands on "2" at 4:9,
            // the only bookmark left.
            host.Toggle("1", 2, 5);
            host.Engine.GotoPreviousBookmark();
            Assert.Equal("4:9", host.At);
        }

        // An unknown name removes the current bookmark (the previous one becomes current), else the first.
        [Fact]
        public void RemoveFallsBackToCurrent() {
            host.Toggle("1", 2, 5);
            host.Toggle("2", 4, 9);
            host.Toggle("3", 5, 9);
            // Here the current bookmark is "3", the last one toggled, so the unknown "x" removes
            // it; the empty name then removes "2", which has become current.
            host.Engine.RemoveBookmark("x");
            Assert.Equal("1 2:5, 2 4:9", host.Bookmarks());
            host.Engine.RemoveBookmark("");
            Assert.Equal("1 2:5", host.Bookmarks());
            // Re-adding "2" and removing "1" leaves only "2"; the first empty-name removal takes
            // it, and the second finds an empty list and changes nothing.
            host.Toggle("2", 4, 9);
            host.Engine.RemoveBookmark("1");
            host.Engine.RemoveBookmark("");
            host.Engine.RemoveBookmark("");
            Assert.Equal("", host.Bookmarks());
        }

        // A stored bookmark keeps its selection, though its file is open at start.
        [Fact]
        public void StoredSelectionKeptInOpenFile() {
            host.View.Select(new SourcePoint(2, 5), new SourcePoint(3, 9));
            host.Toggle("1", 3, 9);
            // The document stays open over the restart, so the read-back bookmark is expected on
            // the same TextDocument object, with anchor 2:5 and caret end 3:9.
            host.Restart();
            Bookmark stored = host.Engine.Bookmarks["1"];
            Assert.Same(host.Document, stored.TextDocument);
            Assert.Equal("2:5 3:9", stored.AnchorLine + ":" + stored.AnchorColumn + " " + stored.Line + ":" + stored.Column);
        }

        // Bookmarks removed before quitting do not come back.
        [Fact]
        public void RemovedBookmarksStayRemoved() {
            host.Toggle("1", 2, 5);
            host.Restart();
            host.Engine.RemoveBookmark("1");
            // The second restart stores the bookmarks again, so the removal made after the first
            // restart must reach storage.
            host.Restart();
            Assert.Equal("", host.Bookmarks());
        }
    }
}
