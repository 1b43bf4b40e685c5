/*
 * Records, for each marker that a template expansion asks for, the document, line, offset,
 * lifespan, style, hidden flag and saved view position needed to drop it later. It keeps those
 * records in the order they were added, and it supplies a comparer that sorts markers into
 * document order.
 */
using System.Collections;
using DevExpress.CodeRush.Core;

namespace ElneTra {
    // Where a «Marker» or «HardMarker» of a template expansion asks for a marker once the expansion is done.
    class MarkerPlaceholder {
        public readonly int MarkerIndex;
        public readonly TextDocument TextDocument;
        public readonly int Line;
        public readonly int Offset;
        public readonly int LifeSpan;
        public readonly MarkerStyle MarkerStyle;
        public readonly bool Hidden;
        public readonly TextViewPosition ViewPosition;

        public MarkerPlaceholder(int markerIndex, TextDocument textDocument, int line, int offset, int lifeSpan, MarkerStyle markerStyle, bool hidden, TextViewPosition viewPosition) {
            MarkerIndex = markerIndex;
            TextDocument = textDocument;
            Line = line;
            Offset = offset;
            LifeSpan = lifeSpan;
            MarkerStyle = markerStyle;
            Hidden = hidden;
            ViewPosition = viewPosition;
        }
    }

    // The placeholders of one template expansion, in order.
    class MarkerPlaceholderCollection : CollectionBase {
        public int Add(MarkerPlaceholder placeholder) {
            return InnerList.Add(placeholder);
        }
        public MarkerPlaceholder this[int index] {
            get { return (MarkerPlaceholder)InnerList[index]; }
        }
    }

    /// <summary>
    /// Sorts IMarker objects by Line and then by Column, so (3, 10) comes before (4, 1), and (4, 2)
    /// comes before (4, 7). Both arguments must be IMarker, or the casts throw
    /// InvalidCastException. A null argument throws NullReferenceException when its Line is read.
    /// </summary>
    class MarkerCompareByLineAndColumn : IComparer {
        public int Compare(object x, object y) {
            IMarker first = (IMarker)x, second = (IMarker)y;
            if(first.Line != second.Line)
                return first.Line.CompareTo(second.Line);
            return first.Column.CompareTo(second.Column);
        }
    }
}
