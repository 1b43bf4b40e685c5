/*
 * Marker settings type that reuses the CodeRush marker settings unchanged.
 */
using DevExpress.CodeRush.Core.Markers;

namespace ElneTra {
    public class Settings : DevExpress.CodeRush.Core.Markers.Settings {
        public Settings() {
        }
    }
}
