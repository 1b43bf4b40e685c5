/*
 * A bookmark is a Marker of Bookmark style with a life span of 0, so it is never temporal, plus an
 * index name that labels its adornment. Going to it calls only ShowPosition and skips the CleanUp
 * that the base RestorePosition does, so it stays drawn and keeps following edits.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.DXCore.Adornments;
using DevExpress.DXCore.Platform.Drawing;

namespace ElneTra {
    // A marker of style Bookmark, named by its index; going to it leaves it where it is.
    class Bookmark : Marker {
        private string _IndexName;

        public Bookmark(string indexName, TextDocument document, SourcePoint point, SourcePoint anchor)
            : base(document, point.Line, point.Offset, anchor.Line, anchor.Offset, MarkerStyle.Bookmark, 0, false) {
            _IndexName = indexName;
        }
        public Bookmark(string indexName, TextDocument document, SourcePoint point)
            : this(indexName, document, point, point) {
        }
        public Bookmark(string indexName, TextDocument document, int line, int column)
            : this(indexName, document, new SourcePoint(line, column)) {
        }
        /// <summary>
        /// Built from a file name alone, through the base constructor that attaches to no document,
        /// so it is not drawn until a document is attached; with hasSelection false the anchor is
        /// set to the start, so the bookmark is a single point.
        /// </summary>
        public Bookmark(string indexName, string fileName, SourceRange selection, bool hasSelection)
            : base(fileName, selection.Start, hasSelection ? selection.End : selection.Start, MarkerStyle.Bookmark) {
            _IndexName = indexName;
        }
        public string IndexName {
            get { return _IndexName; }
        }
        public override TextView RestorePosition() {
            return ShowPosition();
        }
        protected override DocumentMarker NewAdornment(DocPoint start, DocPoint end, Color color) {
            // The bookmark adornment also carries the index name, so the drawn mark can show which
            // bookmark it is.
            return new DocumentBookmark("Bookmark", start, end, color, _IndexName, Color.ConvertFrom(System.Drawing.Color.White));
        }
    }
}
