// Stand-in for DXCore: source points and ranges, lines and offsets 1-based.
using System;

namespace DevExpress.CodeRush.StructuralParser {
    [Serializable]
    public struct SourcePoint {
        private int _Line, _Offset;
        public SourcePoint(int line, int offset) {
            _Line = line;
            _Offset = offset;
        }
        public int Line { get { return _Line; } }
        public int Offset { get { return _Offset; } }
        public static bool operator ==(SourcePoint a, SourcePoint b) { return a._Line == b._Line && a._Offset == b._Offset; }
        public static bool operator !=(SourcePoint a, SourcePoint b) { return !(a == b); }
        public static bool operator <(SourcePoint a, SourcePoint b) { return a._Line < b._Line || (a._Line == b._Line && a._Offset < b._Offset); }
        public static bool operator >(SourcePoint a, SourcePoint b) { return b < a; }
        public override bool Equals(object obj) { return obj is SourcePoint && this == (SourcePoint)obj; }
        public override int GetHashCode() { return _Line * 1000 + _Offset; }
        public override string ToString() { return _Line + ":" + _Offset; }
    }

    [Serializable]
    public struct SourceRange {
        public static readonly SourceRange Empty = new SourceRange();
        private SourcePoint _Start, _End;
        public SourceRange(int line, int offset) : this(line, offset, line, offset) {
        }
        public SourceRange(int startLine, int startOffset, int endLine, int endOffset)
            : this(new SourcePoint(startLine, startOffset), new SourcePoint(endLine, endOffset)) {
        }
        public SourceRange(SourcePoint start, SourcePoint end) {
            _Start = start;
            _End = end;
        }
        public SourcePoint Start { get { return _Start; } }
        public SourcePoint End { get { return _End; } }
        public bool IsPoint { get { return _Start == _End; } }
        public SourcePoint Top { get { return _End < _Start ? _End : _Start; } }
        public SourcePoint Bottom { get { return _End < _Start ? _Start : _End; } }
        public SourceRange LogicalRange { get { return new SourceRange(Top, Bottom); } }
        public override string ToString() { return _Start + "-" + _End; }
    }
}
