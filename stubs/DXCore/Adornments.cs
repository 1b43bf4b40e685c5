// Stand-in for DXCore: adornments, the drawing surface that prints what is drawn, and DXCore's drawing types.
using System.Collections.Generic;
using DevExpress.DXCore.Controls.Utils;
using DevExpress.DXCore.Platform;
using DevExpress.DXCore.Platform.Drawing;

namespace DevExpress.DXCore.Adornments {
    using DevExpress.CodeRush.Core;

    public struct DocPoint {
        public DocPoint(int row, int column) : this() {
            Row = row;
            Column = column;
        }
        public int Row { get; private set; }
        public int Column { get; private set; }
    }

    public interface IElementFrame {
        ElementFrameGeometry Geometry { get; }
    }
    // Where an adornment stands in a view: the character cells at its start and end, its start point under the start.
    public class ElementFrameGeometry {
        public ElementFrameGeometry(Rect startRect, Rect endRect) {
            StartRect = startRect;
            EndRect = endRect;
        }
        public Rect StartRect { get; private set; }
        public Rect EndRect { get; private set; }
        public Point StartPoint { get { return StartRect.BottomLeft; } }
        // The same geometry with the start point as its origin.
        public ElementFrameGeometry ToLocation() {
            Point origin = StartPoint;
            return new ElementFrameGeometry(StartRect.Offset(-origin.X, -origin.Y), EndRect.Offset(-origin.X, -origin.Y));
        }
    }
    class ElementFrame : IElementFrame {
        /// <summary>
        /// Each cell here is a fixed 8 units wide; a real editor measures character widths with its
        /// font.
        /// </summary>
        private const double CharWidth = 8;
        private readonly TextView _View;
        private readonly DocPoint _Start, _End;
        public ElementFrame(TextView view, DocPoint start, DocPoint end) {
            _View = view;
            _Start = start;
            _End = end;
        }
        private Rect Cell(DocPoint point) {
            return new Rect((point.Column - 1) * CharWidth, (point.Row - _View.TopLine) * _View.LineHeight, CharWidth, _View.LineHeight);
        }
        // The cells at the top and at the bottom of the range.
        public ElementFrameGeometry Geometry {
            get {
                bool ordered = _Start.Row < _End.Row || (_Start.Row == _End.Row && _Start.Column <= _End.Column);
                return ordered ? new ElementFrameGeometry(Cell(_Start), Cell(_End)) : new ElementFrameGeometry(Cell(_End), Cell(_Start));
            }
        }
    }

    public abstract class TextViewAdornment {
        private readonly Dictionary<string, ColorProperty> _Properties = new Dictionary<string, ColorProperty>();
        protected TextViewAdornment(string feature, IElementFrame binding) {
            Binding = binding;
        }
        public IElementFrame Binding { get; private set; }
        public object RegisterProperty(string name, ColorProperty property) {
            _Properties[name] = property;
            return property;
        }
        public object GetValue(string name) {
            return _Properties[name].Value;
        }
        public void SetValue(string name, object value) {
            if(_Properties.ContainsKey(name))
                _Properties[name].Value = (Color)value;
        }
        public abstract void Render(IDrawingSurface context);
    }
    public abstract class VisualObjectAdornment : TextViewAdornment {
        protected VisualObjectAdornment(string feature, IElementFrame binding) : base(feature, binding) {
        }
        public ElementFrameGeometry CalculateGeometry() {
            return Binding.Geometry;
        }
    }

    // Stands over a range of a document and moves with its text; each view gets its own view adornment to render.
    public abstract class TextDocumentAdornment {
        private readonly string _Feature;
        private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
        protected TextDocumentAdornment(string feature, DocPoint start, DocPoint end) {
            _Feature = feature;
            Start = start;
            End = end;
        }
        public DocPoint Start { get; internal set; }
        public DocPoint End { get; internal set; }
        protected abstract TextViewAdornment NewAdornment(string feature, IElementFrame binding);
        public object GetValue(string name) {
            return _Values[name];
        }
        public void SetValue(string name, object value) {
            _Values[name] = value;
        }
        internal void Render(TextView view) {
            CodeRush.Output.WriteLine("{0} {1}:{2}-{3}:{4}", _Feature, Start.Row, Start.Column, End.Row, End.Column);
            TextViewAdornment adornment = NewAdornment(_Feature, new ElementFrame(view, Start, End));
            foreach(KeyValuePair<string, object> value in _Values)
                adornment.SetValue(value.Key, value.Value);
            adornment.Render(new PrintingSurface());
        }
    }
    class PrintingSurface : IDrawingSurface {
        public void DrawPolygon(ColorProperty fill, ColorProperty pen, Point[] points) {
            CodeRush.Output.WriteLine("  polygon {0} pen {1} {2}", fill.Value, pen.Value, string.Join(" ", points));
        }
        public void DrawLine(ColorProperty color, Point start, Point end) {
            CodeRush.Output.WriteLine("  line {0} {1} {2}", color.Value, start, end);
        }
        public void DrawString(string text, string fontName, float size, ColorProperty color, Point location) {
            CodeRush.Output.WriteLine("  string \"{0}\" {1} {2} {3} {4}", text, fontName, size, color.Value, location);
        }
    }
}

namespace DevExpress.DXCore.Platform {
    using DevExpress.DXCore.Controls.Utils;
    using DevExpress.DXCore.Platform.Drawing;

    public interface IDrawingSurface {
        void DrawPolygon(ColorProperty fill, ColorProperty pen, Point[] points);
        void DrawLine(ColorProperty color, Point start, Point end);
        void DrawString(string text, string fontName, float size, ColorProperty color, Point location);
    }
}

namespace DevExpress.DXCore.Controls.Utils {
    using DevExpress.DXCore.Platform.Drawing;

    public class ColorProperty {
        public ColorProperty(Color value) {
            Value = value;
        }
        public Color Value { get; set; }
    }
}

namespace DevExpress.DXCore.Platform.Drawing {
    using System;

    public struct Color {
        private readonly System.Drawing.Color _Value;
        private Color(System.Drawing.Color value) {
            _Value = value;
        }
        public static Color ConvertFrom(System.Drawing.Color color) {
            return new Color(color);
        }
        public static Color FromArgb(int alpha, Color color) {
            return new Color(System.Drawing.Color.FromArgb(alpha, color._Value));
        }
        public static Color AdjustBrightness(Color color, int amount) {
            System.Drawing.Color c = color._Value;
            return new Color(System.Drawing.Color.FromArgb(c.A, Clamp(c.R + amount), Clamp(c.G + amount), Clamp(c.B + amount)));
        }
        private static int Clamp(int value) {
            return Math.Max(0, Math.Min(255, value));
        }
        public override string ToString() {
            return _Value.IsNamedColor ? _Value.Name : string.Format("#{0:X8}", _Value.ToArgb());
        }
    }
    public struct Point {
        public Point(double x, double y) : this() {
            X = x;
            Y = y;
        }
        public double X { get; private set; }
        public double Y { get; private set; }
        public override string ToString() { return "(" + X + "," + Y + ")"; }
    }
    public struct Rect {
        public Rect(double left, double top, double width, double height) : this() {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
        public double Left { get; private set; }
        public double Top { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }
        public double Right { get { return Left + Width; } }
        public double Bottom { get { return Top + Height; } }
        public Point TopLeft { get { return new Point(Left, Top); } }
        public Point TopRight { get { return new Point(Right, Top); } }
        public Point BottomLeft { get { return new Point(Left, Bottom); } }
        public Point BottomRight { get { return new Point(Right, Bottom); } }
        public Rect Offset(double x, double y) {
            return new Rect(Left + x, Top + y, Width, Height);
        }
    }
}
