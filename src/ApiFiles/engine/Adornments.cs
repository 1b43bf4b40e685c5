/*
 * Draws editor markers and bookmarks as small filled triangles, optionally with brackets around a
 * selection, and draws selections as brackets alone. The classes derived from
 * TextDocumentAdornment hold a start/end range and colors. Their NewAdornment creates a visual
 * adornment for each bound frame, and that adornment works out its geometry and draws it in
 * Render. DocumentMarker derives the selection state once from the range and copies it into every
 * visual it creates. Colors are registered as named properties, so the FillColor setters can
 * update fill and pen together by name.
 */
using System.Windows.Forms;
using DevExpress.DXCore.Adornments;
using DevExpress.DXCore.Platform.Drawing;
using DevExpress.DXCore.Platform;
using DevExpress.CodeRush.Core;
using DevExpress.DXCore.Controls.Utils;
using DevExpress.CodeRush.PlugInCore;

namespace ElneTra {
	/// <summary>
	/// Visual adornment that draws a triangle at the caret position or, when there is a selection,
	/// under one end of it, plus brackets around the selection.
	/// </summary>
	public class CRMarkerAdornment : VisualObjectAdornment {
		/// <summary>
		/// Half the triangle's base width and the triangle's height, so the base is 6 units wide.
		/// </summary>
		protected const double halfBase = 3.0;
		protected const double height = 5.0;

		public const string FillColorPropertyName = "FillColor";
		public const string PenColorPropertyName = "PenColor";

		/// <summary>
		/// Registered under the names above, which the FillColor setters here and in DocumentMarker
		/// use to change them by name.
		/// </summary>
		public ColorProperty FillColorProperty,
			PenColorProperty;
		private bool _HasSelection;
		private bool _SelectionCursorInStart;

		public CRMarkerAdornment(string feature, IElementFrame binding, Color color, bool hasSelection, bool selectionCursorInStart)
			: base(feature, binding) {
			FillColorProperty = RegisterProperty(FillColorPropertyName, new ColorProperty(color)) as ColorProperty;
			// The pen color is derived from the fill, so the outline always starts paired with the
			// fill.
			PenColorProperty = RegisterProperty(PenColorPropertyName, new ColorProperty(GetPenColor(color))) as ColorProperty;
			_HasSelection = hasSelection;
			_SelectionCursorInStart = selectionCursorInStart;
		}

		public override void Render(IDrawingSurface context) {
			ElementFrameGeometry geometry;
			Point[] points = GetTrianglePoints(context, out geometry);
			context.DrawPolygon(FillColorProperty, PenColorProperty, points);

			// Without a selection only the triangle is drawn.
			if(!_HasSelection)
				return;

			const double bracketWidth = height;
			// The start bracket gets a positive width and the end bracket a negative one, so their
			// horizontal strokes point toward each other across the selection. The bracket width
			// reuses the triangle height, 5.
			CRSelectionMarker.RenderSelectionBracket(context, geometry.StartRect.TopLeft, FillColorProperty, bracketWidth, geometry.StartRect.Height);
			CRSelectionMarker.RenderSelectionBracket(context, geometry.EndRect.TopLeft, FillColorProperty, -bracketWidth, geometry.EndRect.Height);
		}
		/// <summary>
		/// Computes the frame geometry, converts it with ToLocation and returns the three corners
		/// with the apex first; CRBookmarkAdornment uses points[0] as its text anchor. Example:
		/// apex (10,20) gives (10,20), (7,25), (13,25).
		/// </summary>
		protected Point[] GetTrianglePoints(IDrawingSurface context, out ElementFrameGeometry geometry) {
			geometry = CalculateGeometry();
			geometry = geometry.ToLocation();
			// With no selection the apex sits at X 0 on the Y of the frame's start point.
			Point point = new Point(0, geometry.StartPoint.Y);
			// With a selection the apex moves to the bottom-left corner of the start rectangle
			// when the cursor flag is set, and of the end rectangle otherwise.
			if(_HasSelection) {
				if(_SelectionCursorInStart)
					point = new Point(geometry.StartRect.Left, geometry.StartRect.Bottom);
				else
					point = new Point(geometry.EndRect.Left, geometry.EndRect.Bottom);
			}
			Point[] points = new Point[3];
			points[0] = new Point(point.X, point.Y);
			points[1] = new Point(point.X - halfBase, point.Y + height);
			points[2] = new Point(point.X + halfBase, point.Y + height);
			return points;
		}
		/// <summary>
		/// The outline is the fill with its brightness adjusted by -70; both FillColor setters call
		/// this to keep pen and fill paired.
		/// </summary>
		public static Color GetPenColor(Color fillColor) {
			return Color.AdjustBrightness(fillColor, -70);
		}
		public Color FillColor {
			get { return (Color)GetValue(FillColorPropertyName); }
			set {
				// The pen is reset with the fill, so a new fill never keeps the old outline.
				SetValue(FillColorPropertyName, value);
				SetValue(PenColorPropertyName, GetPenColor(value));
			}
		}
	}

	/// <summary>
	/// Marker triangle that also draws the bookmark's index name next to its apex.
	/// </summary>
	public class CRBookmarkAdornment : CRMarkerAdornment {
		public const string TextColorPropertyName = "TextColor";
		private string _IndexName;
		public ColorProperty TextColorProperty;

		public CRBookmarkAdornment(string feature, IElementFrame binding, Color color, string indexName, Color textColor, bool hasSelection, bool selectionCursorInStart)
			: base(feature, binding, color, hasSelection, selectionCursorInStart) {
			_IndexName = indexName;
			TextColorProperty = RegisterProperty(TextColorPropertyName, new ColorProperty(textColor)) as ColorProperty;
		}

		public override void Render(IDrawingSurface context) {
			base.Render(context);
			ElementFrameGeometry geometry;
			// The geometry is computed a second time here because base.Render does not expose it;
			// only the apex is used.
			Point[] points = GetTrianglePoints(context, out geometry);
			Point textPoint = points[0];
			// The text point is the apex shifted halfBase along X and 1.5 along Y; an apex at
			// (10,20) gives (13,21.5).
			Point textCenter = new Point(textPoint.X + halfBase, textPoint.Y + 1.5);
			context.DrawString(_IndexName, "Arial", 7.0f, TextColorProperty, textCenter);
		}
		public Color TextColor {
			get { return (Color)GetValue(TextColorPropertyName); }
			set { SetValue(TextColorPropertyName, value); }
		}
	}
	/// <summary>
	/// Draws only the two selection brackets, with no triangle, in the given color at half opacity.
	/// </summary>
	public class CRSelectionMarker : VisualObjectAdornment {
		private Color _OutlineColor;
		public CRSelectionMarker(string feature, IElementFrame binding, Color color)
			: base(feature, binding) {
			// An alpha of 128 out of 255 keeps the color's RGB values at roughly half opacity.
			_OutlineColor = Color.FromArgb(128, color);
		}
		private void DrawRect(IDrawingSurface context, Color color, Rect rect) {
			ColorProperty colorProperty = new ColorProperty(color);
			context.DrawLine(colorProperty, rect.TopLeft, rect.TopRight);
			context.DrawLine(colorProperty, rect.TopRight, rect.BottomRight);
			context.DrawLine(colorProperty, rect.BottomRight, rect.BottomLeft);
			context.DrawLine(colorProperty, rect.BottomLeft, rect.TopLeft);
		}
		private void RenderSelection(IDrawingSurface context) {
			// A null surface draws nothing.
			if(context == null)
				return;
			ElementFrameGeometry geometry = CalculateGeometry();
			geometry = geometry.ToLocation();

			Color lineColor = _OutlineColor;
			const double bracketWidth = 5;
			RenderSelectionBracket(context, geometry.StartRect.TopLeft, lineColor, bracketWidth, geometry.StartRect.Height);
			RenderSelectionBracket(context, geometry.EndRect.TopLeft, lineColor, -bracketWidth, geometry.EndRect.Height);
			return;
		}
		/// <summary>
		/// Overload that wraps a plain color in a ColorProperty.
		/// </summary>
		public static void RenderSelectionBracket(IDrawingSurface context, Point topPoint, Color lineColor, double width, double height) {
			RenderSelectionBracket(context, topPoint, new ColorProperty(lineColor), width, height);
		}
		/// <summary>
		/// Draws a vertical line of the given height down from topPoint, plus horizontal strokes of
		/// length width at its top and bottom; a negative width points them toward lower X.
		/// Example: top (10,20), height 15, width 5 gives (10,20)-(10,35), (10,20)-(15,20) and
		/// (10,35)-(15,35).
		/// </summary>
		public static void RenderSelectionBracket(IDrawingSurface context, Point topPoint, ColorProperty lineColor, double width, double height) {
			double left = topPoint.X;
			double bottom = topPoint.Y + height;
			Point startPoint = new Point(left, bottom);
			RenderLine(context, lineColor, topPoint.X, topPoint.Y, startPoint.X, startPoint.Y);
			RenderSelectionBracketHorizontalLine(context, lineColor, left, topPoint.Y, width);
			RenderSelectionBracketHorizontalLine(context, lineColor, left, bottom, width);
		}
		static void RenderLine(IDrawingSurface context, ColorProperty color, double x1, double y1, double x2, double y2) {
			context.DrawLine(color, new Point(x1, y1), new Point(x2, y2));
		}
		static void RenderSelectionBracketHorizontalLine(IDrawingSurface context, ColorProperty color, double x, double y, double width) {
			RenderLine(context, color, x, y, x + width, y);
		}

		public override void Render(IDrawingSurface context) {
			RenderSelection(context);
		}
	}

	/// <summary>
	/// Range adornment that works out the selection state once and passes it, with the color, to
	/// each CRMarkerAdornment it creates for a view frame.
	/// </summary>
	public class DocumentMarker : TextDocumentAdornment {
		private Color _Color;
		protected bool _HasSelection;
		protected bool _SelectionCursorInStart;

		public DocumentMarker(string feature, DocPoint start, DocPoint end, Color color)
			: base(feature, start, end) {
			  _Color = color;
			  // Any difference in row or column counts as a selection; equal points give a plain
			  // caret marker.
			  _HasSelection = start.Row != end.Row || start.Column != end.Column;
			// The flag is true when start comes before end: start (3,5) and end (3,9) give true,
			// while start (4,1) and end (2,7) give false. Without a selection it stays false.
			if(_HasSelection)
				_SelectionCursorInStart = start.Row < end.Row || (start.Row == end.Row &&
					start.Column < end.Column);
		}
		protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding) {
			return new CRMarkerAdornment(feature, binding, _Color, _HasSelection, _SelectionCursorInStart);
		}
		protected Color Color { get { return _Color; } }

		/// <summary>
		/// Sets fill and pen by property name, in the same way as CRMarkerAdornment.FillColor, so
		/// the pen follows the fill.
		/// </summary>
		public Color FillColor {
			get { return (Color)GetValue(CRMarkerAdornment.FillColorPropertyName); }
			set {
				SetValue(CRMarkerAdornment.FillColorPropertyName, value);
				SetValue(CRMarkerAdornment.PenColorPropertyName, CRMarkerAdornment.GetPenColor(value));
			}
		}
	}
	/// <summary>
	/// Bookmark variant whose adornments also draw the index name in its text color.
	/// </summary>
	public class DocumentBookmark : DocumentMarker {
		private string _IndexName;
		private Color _TextColor;
		public DocumentBookmark(string feature, DocPoint start, DocPoint end, Color color, string indexName, Color textColor)
					: base(feature, start, end, color) {
			_IndexName = indexName;
			_TextColor = textColor;
		}
		protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding) {
			// Reads the color through the protected Color property because the base class's field
			// is private.
			return new CRBookmarkAdornment(feature, binding, Color, _IndexName, _TextColor, _HasSelection, _SelectionCursorInStart);
		}
		public Color TextColor {
			get { return (Color)GetValue(CRBookmarkAdornment.TextColorPropertyName); }
			set { SetValue(CRBookmarkAdornment.TextColorPropertyName, value); }
		}
	}
	/// <summary>
	/// Range adornment that creates CRSelectionMarker brackets, with no triangle.
	/// </summary>
	public class DocumentSelectionMarker : TextDocumentAdornment {
		private Color _Color;
		public DocumentSelectionMarker(string feature, DocPoint start, DocPoint end, Color color)
			: base(feature, start, end) {
			_Color = color;
		}
		protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding) {
			return new CRSelectionMarker(feature, binding, _Color);
		}
	}
}
