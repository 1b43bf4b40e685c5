/*
 * Converts editor bookmarks into serializable records, and saves or restores a list of them as a
 * binary file. StoredBookmark copies the index, file name and selection range from a Bookmark. It
 * rebuilds a Bookmark by matching an open document by short or full name. StoredBookmarks holds
 * the list: SaveToFile writes it with BinaryFormatter, and LoadFromFile reads it back through a
 * binder limited to known assemblies, replacing the current contents.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.StructuralParser;

namespace ElneTra {
    [Serializable]
    class StoredBookmark {
        public string Index;
        public string FileName;
        public SourceRange Selection;
        public StoredBookmark() {
        }
        public StoredBookmark(Bookmark bookmark) {
            AssignFromBookmark(bookmark);
        }
        public void AssignFromBookmark(Bookmark bookmark) {
            Index = bookmark.IndexName;
            FileName = bookmark.FileName;
            // A bookmark without a selection is stored as a point range at its line and offset;
            // otherwise the range runs from the caret to the anchor.
            if(!bookmark.HasSelection) {
                Selection = new SourceRange(bookmark.Line, bookmark.Offset);
                return;
            }
            Selection = new SourceRange(bookmark.Line, bookmark.Offset, bookmark.AnchorLine, bookmark.AnchorOffset);
        }
        public Bookmark ToBookMark() {
            // The first open document whose short or full name equals FileName is used, so with
            // two open files sharing a short name the one enumerated first wins.
            foreach(TextDocument elem in CodeRush.Documents.AllTextDocuments) {
                if(elem.Name == FileName || elem.FullName == FileName) {
                    Bookmark bookmark = new Bookmark(Index, elem, Selection.Start, Selection.End);
                    bookmark.Invalidate();
                    return bookmark;
                }
            }
            // When no open document matches, the bookmark is built from the file name alone, with
            // the selection flag set when the range is not a point.
            return new Bookmark(Index, FileName, Selection, !Selection.IsPoint);
        }

    }

    [Serializable]
    class StoredBookmarks : CollectionBase {

        public StoredBookmarks() {
        }
        public StoredBookmarks(BookmarkCollection bookmarks) {
            AssignFromBookmarks(bookmarks);
        }
        public int Add(StoredBookmark item) {
            return InnerList.Add(item);
        }
        public void AddRange(StoredBookmarks items) {
            if(items == null) return;
            foreach(StoredBookmark item in items)
                Add(item);
        }
        public void AssignFromBookmarks(BookmarkCollection bookmarks) {
            if(bookmarks == null) return;
            foreach(Bookmark bookmark in bookmarks)
                Add(new StoredBookmark(bookmark));
        }
        public void SaveToFile(string file) {
            if(String.IsNullOrEmpty(file)) return;
            // The existing file is deleted before the count check, so saving an empty list leaves
            // no file behind.
            if(File.Exists(file)) File.Delete(file);
            if(Count == 0) return;
            // Any exception while writing is caught and dropped, and the caller gets no signal.
            try {
                using(FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write)) {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(stream, this);
                }
            }
            catch {
            }
        }
        public void LoadFromFile(string file) {
            if(String.IsNullOrEmpty(file) || !File.Exists(file)) return;
            // This starts empty, so when reading or type binding fails the collection below ends
            // up cleared rather than keeping its old entries.
            StoredBookmarks items = new StoredBookmarks();
            try {
                using(FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read)) {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new StoredBookmarksBinder();
                    items = (StoredBookmarks)bf.Deserialize(stream);
                }
            }
            catch {
            }
            // Loading replaces the current entries; it does not merge with them.
            Clear();
            AddRange(items);
        }
        public StoredBookmark this[int index] {
            get { return (StoredBookmark)List[index]; }
            set { List[index] = value; }
        }

        /// <summary>
        /// Resolves types while loading. ArrayList is matched by full name; any other type must
        /// come from this assembly or from the one defining SourceRange. Anything else throws
        /// SerializationException, which LoadFromFile catches, leaving the list empty.
        /// </summary>
        sealed class StoredBookmarksBinder : SerializationBinder {
            public override Type BindToType(string assemblyName, string typeName) {
                if(typeName == typeof(ArrayList).FullName)
                    return typeof(ArrayList);
                // Only the simple assembly name is compared, so version and culture differences do
                // not block binding.
                string name = new AssemblyName(assemblyName).Name;
                Assembly assembly = null;
                if(name == typeof(StoredBookmarks).Assembly.GetName().Name)
                    assembly = typeof(StoredBookmarks).Assembly;
                else if(name == typeof(SourceRange).Assembly.GetName().Name)
                    assembly = typeof(SourceRange).Assembly;
                Type type = assembly != null ? assembly.GetType(typeName) : null;
                if(type == null)
                    throw new SerializationException("Unexpected type in bookmark file: " + typeName);
                return type;
            }
        }
    }
}
