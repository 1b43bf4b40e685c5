/*
 * Bookmarks are held in a list in the order they were added, and their names give lookup and
 * next/previous movement by position in that list. Add draws the bookmark and Remove cleans it up
 * before taking it out, so whatever goes through these methods is drawn exactly while it is held.
 * When asked to, the constructor preloads saved bookmarks from a per-user file.
 */
using System;
using System.Collections;
using System.IO;

namespace ElneTra {
    // The bookmarks in the order they were set; a bookmark added is drawn, one removed is let go.
    class BookmarkCollection : CollectionBase {
        /// <summary>
        /// With stored set, every saved bookmark is read from StoredBookmarksFile and added through
        /// Add, so each one is also asked to draw itself.
        /// </summary>
        public BookmarkCollection(bool stored) {
            if(!stored)
                return;
            StoredBookmarks storedBookmarks = new StoredBookmarks();
            storedBookmarks.LoadFromFile(StoredBookmarksFile);
            foreach(StoredBookmark storedBookmark in storedBookmarks)
                Add(storedBookmark.ToBookMark());
        }
        // In the user's application-data folder, in a folder ElneTra.
        public static string StoredBookmarksFile {
            get {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElneTra");
                // The folder is created on every read, and this does nothing when it already
                // exists, so a caller can write the file at once.
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, "Bookmarks.dat");
            }
        }
        /// <summary>
        /// The first bookmark with this name is returned, or null when none has it. When names
        /// repeat, the later bookmarks cannot be reached by name.
        /// </summary>
        public Bookmark this[string indexName] {
            get {
                int index = IndexOf(indexName);
                return index >= 0 ? this[index] : null;
            }
        }
        public Bookmark this[int index] {
            get { return (Bookmark)InnerList[index]; }
        }
        public void Add(Bookmark bookmark) {
            InnerList.Add(bookmark);
            bookmark.AddAdornment();
        }
        public void Remove(Bookmark bookmark) {
            bookmark.CleanUp();
            InnerList.Remove(bookmark);
        }
        public Bookmark Next(string indexName) {
            int index = IndexOf(indexName);
            // There is no wrap-around: the last bookmark, or a name not in the list, gives null.
            return index >= 0 && index + 1 < Count ? this[index + 1] : null;
        }
        public Bookmark Previous(string indexName) {
            int index = IndexOf(indexName);
            // The first bookmark (index 0), or a name not found (index -1), gives null.
            return index > 0 ? this[index - 1] : null;
        }
        private int IndexOf(string indexName) {
            for(int index = 0; index < Count; index++)
                if(this[index].IndexName == indexName)
                    return index;
            return -1;
        }
    }
}
