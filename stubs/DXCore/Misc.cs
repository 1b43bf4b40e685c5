// Stand-in for DXCore: menus, localization and the OLE undo unit.
namespace DevExpress.CodeRush.Menus {
    public enum VsCommonBar { None }
}

namespace DevExpress.DXCore.Localization {
    public static class Loc {
        public static string GetString(int id, string defaultText) { return defaultText; }
    }
}

namespace DevExpress.CodeRush.Interop.OLE.Helpers {
    // Kept by CodeRush.UndoStack: undo executes a unit and keeps its ReverseUnit for redo.
    public abstract class UndoUnit {
        protected internal abstract void Execute();
        protected internal abstract UndoUnit ReverseUnit();
        protected internal abstract string Description { get; }
    }
}
