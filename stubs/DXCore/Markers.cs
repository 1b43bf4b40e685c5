// Stand-in for DXCore: the marker engine's interfaces and the Settings base of the Markers options page.
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
    public enum MarkerStyle { Standard, Transient, System, Invisible, Bookmark }

    public interface IMarker {
        TextDocument TextDocument { get; }
        string FileName { get; }
        int Line { get; }
        int Column { get; }
        int Offset { get; }
        MarkerStyle Style { get; }
        bool Hidden { get; }
        bool Temporal { get; }
        int SecondsRemaining { get; set; }
        TextView RestorePosition();
        void Invalidate();
    }
    public interface ISelectionMarker : IMarker {
        int AnchorLine { get; }
        int AnchorColumn { get; }
        int AnchorOffset { get; }
        bool HasSelection { get; }
    }
    // What the IDE calls on the engine that a plug-in registers.
    public interface IMarkerEngine {
        int Count { get; }
        IMarker Top { get; }
        IMarker this[int index] { get; }
        IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, bool undoable);
        ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, bool undoable);
        IMarker Collect();
        IMarker Swap();
        void Remove(IMarker marker);
        void AddBookmark(TextDocument document, int line, int column);
        void ToggleBookmark(string indexName, TextDocument document, int line, int column);
        void GotoBookmark(string indexName);
        void GotoNextBookmark();
        void GotoPreviousBookmark();
        void RemoveBookmark(string indexName);
    }
}

namespace DevExpress.CodeRush.Core.Markers {
    using Color = System.Drawing.Color;

    // Defaults as the Markers options page's designer shows them.
    public class Settings {
        public Settings() {
            ResetToDefaults();
        }
        public bool MarkersEnabled { get; set; }
        public bool BookmarksEnabled { get; set; }
        public bool BeaconsEnabled { get; set; }
        public bool BeaconColorMatchesMarker { get; set; }
        public bool UseActiveViewForMarkerCollect { get; set; }
        public Color MarkerStandardColor { get; set; }
        public Color MarkerTransientColor { get; set; }
        public Color MarkerSystemColor { get; set; }
        public Color BookmarkColor { get; set; }
        public Color BeaconColor { get; set; }
        public int BeaconDuration { get; set; }

        public void ResetToDefaults() {
            MarkersEnabled = BookmarksEnabled = BeaconsEnabled = BeaconColorMatchesMarker = true;
            UseActiveViewForMarkerCollect = false;
            MarkerStandardColor = Color.Red;
            MarkerTransientColor = Color.Blue;
            MarkerSystemColor = Color.LightGray;
            BookmarkColor = Color.FromArgb(224, 137, 0);
            BeaconColor = Color.SlateBlue;
            BeaconDuration = 700;
        }
        public void Load() {
            Load(CodeRush.Options.GetStorage("Editor\\Navigation", "Markers"));
        }
        public void Load(DecoupledStorage storage) {
            MarkersEnabled = storage.Read("MarkersEnabled", MarkersEnabled);
            BookmarksEnabled = storage.Read("BookmarksEnabled", BookmarksEnabled);
            BeaconsEnabled = storage.Read("BeaconsEnabled", BeaconsEnabled);
            BeaconColorMatchesMarker = storage.Read("BeaconColorMatchesMarker", BeaconColorMatchesMarker);
            UseActiveViewForMarkerCollect = storage.Read("UseActiveViewForMarkerCollect", UseActiveViewForMarkerCollect);
            MarkerStandardColor = storage.Read("MarkerStandardColor", MarkerStandardColor);
            MarkerTransientColor = storage.Read("MarkerTransientColor", MarkerTransientColor);
            MarkerSystemColor = storage.Read("MarkerSystemColor", MarkerSystemColor);
            BookmarkColor = storage.Read("BookmarkColor", BookmarkColor);
            BeaconColor = storage.Read("BeaconColor", BeaconColor);
            BeaconDuration = storage.Read("BeaconDuration", BeaconDuration);
        }
        public void Store(DecoupledStorage storage) {
            storage.Write("MarkersEnabled", MarkersEnabled);
            storage.Write("BookmarksEnabled", BookmarksEnabled);
            storage.Write("BeaconsEnabled", BeaconsEnabled);
            storage.Write("BeaconColorMatchesMarker", BeaconColorMatchesMarker);
            storage.Write("UseActiveViewForMarkerCollect", UseActiveViewForMarkerCollect);
            storage.Write("MarkerStandardColor", MarkerStandardColor);
            storage.Write("MarkerTransientColor", MarkerTransientColor);
            storage.Write("MarkerSystemColor", MarkerSystemColor);
            storage.Write("BookmarkColor", BookmarkColor);
            storage.Write("BeaconColor", BeaconColor);
            storage.Write("BeaconDuration", BeaconDuration);
        }
    }
}
