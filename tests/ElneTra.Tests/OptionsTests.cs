/*
 * Drives the OptMarkers options page and checks that its controls, the stored settings and the
 * running engine agree. Store writes a changed Settings to OptMarkers.Storage before a page is
 * made. Page then builds the page and calls Prepare, which loads those values into the controls,
 * and Commit stores the controls and lets the engine use them at once. Controls are reached by
 * their private field names through reflection, and Host.Dispose stores default settings again
 * after each test.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.DXCore.Controls.XtraEditors;
using Xunit;

namespace ElneTra.Tests {
    public class OptionsTests : HostTests {
        /// <summary>
        /// GetField returns null for a wrong name, so the GetValue call then throws
        /// NullReferenceException; a wrong T makes the cast throw instead.
        /// </summary>
        static T Control<T>(OptMarkers page, string name) {
            return (T)typeof(OptMarkers).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
        }
        /// <summary>
        /// Starts from a new Settings, so anything the change leaves alone is stored with the
        /// values a new Settings has.
        /// </summary>
        static void Store(Action<Settings> change) {
            Settings stored = new Settings();
            change(stored);
            stored.Store(OptMarkers.Storage);
        }
        static OptMarkers Page() {
            OptMarkers page = new OptMarkers();
            // Prepare must run before any control is read, since it loads the stored settings into
            // the controls.
            page.Prepare();
            return page;
        }

        [Fact]
        public void PageShowsStoredSettings() {
            Store(stored => {
                stored.MarkerTransientColor = Color.Green;
                stored.MarkersEnabled = stored.BookmarksEnabled = stored.BeaconsEnabled = stored.BeaconColorMatchesMarker = false;
                stored.BeaconDuration = 1200;
            });
            OptMarkers page = Page();
            // With bookmarks disabled the bookmark swatch is greyed, and a beacon colour that does
            // not match the marker checks the custom-colour choice instead.
            Assert.Equal(Color.Green, Control<ColorSwatch>(page, "colorMarkerTransient").Color);
            Assert.False(Control<CheckEdit>(page, "cbBookmarksEnabled").Checked);
            Assert.False(Control<ColorSwatch>(page, "colorBookmark").Enabled);
            Assert.True(Control<CheckEdit>(page, "rbnUseCustomBeaconColor").Checked);
            Assert.Equal("(1200 ms)", Control<Label>(page, "lblSelectedDuration").Text);
        }

        [Fact]
        public void CommitStoresAndEngineTakesThem() {
            host.Drop(2, 5);
            host.Drop(3, 5, MarkerStyle.Transient);
            host.Drop(4, 5, MarkerStyle.System);
            host.Toggle("1", 5, 9);
            OptMarkers page = Page();
            Control<ColorSwatch>(page, "colorMarkerStandard").Color = Color.Green;
            Control<ColorSwatch>(page, "colorMarkerTransient").Color = Color.Navy;
            Control<ColorSwatch>(page, "colorMarkerSystem").Color = Color.Olive;
            Control<ColorSwatch>(page, "colorBookmark").Color = Color.Purple;
            Control<CheckEdit>(page, "rbnUseCustomBeaconColor").Checked = true;
            Control<ColorSwatch>(page, "clrCustomColor").Color = Color.Orange;
            Control<TrackBarControl>(page, "trkBeaconDuration").Value = 1500;
            // Commit must reach the markers and the bookmark already shown, not only new ones.
            page.Commit();
            string shown = host.Render();
            // Each pair becomes a pattern such as "2:5-\d+:\d+\s+polygon Green", which matches the
            // drawn range whatever its end.
            foreach(string drawn in new[] { "2:5 Green", "3:5 Navy", "4:5 Olive", "5:9 Purple" })
                Assert.Matches(drawn.Replace(" ", @"-\d+:\d+\s+polygon "), shown);
            // The top marker is the System one at 4:5; with the custom choice its beacon is Orange
            // and lasts the 1500 ms set on the slider.
            host.Collect();
            Assert.Contains("beacon circle at 4:5 Orange 1500 ms", host.Printed());
            Control<CheckEdit>(page, "cbMarkersEnabled").Checked = false;
            Control<CheckEdit>(page, "cbBookmarksEnabled").Checked = false;
            Control<CheckEdit>(page, "chkBeaconsEnabled").Checked = false;
            Control<CheckEdit>(page, "chkUseActiveViewForMarkerCollect").Checked = true;
            // After this commit, Drop gives null, AddBookmark adds nothing, and going to "1"
            // prints no beacon, so the list keeps only "1 5:9".
            page.Commit();
            Assert.Null(host.Drop(6, 5));
            host.Engine.AddBookmark(host.Document, 6, 5);
            host.Engine.GotoBookmark("1");
            Assert.DoesNotContain("beacon", host.Printed());
            Assert.Equal("1 5:9", host.Bookmarks());
            Assert.True(MarkerEnginePlugIn.Settings.UseActiveViewForMarkerCollect);
        }

        [Fact]
        public void DefaultsRestoreDesignerValues() {
            Store(stored => {
                stored.MarkersEnabled = stored.BookmarksEnabled = stored.BeaconsEnabled = stored.BeaconColorMatchesMarker = false;
                stored.UseActiveViewForMarkerCollect = true;
                stored.MarkerStandardColor = stored.MarkerTransientColor = stored.MarkerSystemColor = stored.BookmarkColor = stored.BeaconColor = Color.Green;
                stored.BeaconDuration = 2000;
            });
            OptMarkers page = Page();
            // Defaults sets the controls back to the designer's values whatever was stored;
            // Color.FromArgb(224, 137, 0) is the bookmark colour that renders as #FFE08900.
            page.Defaults();
            string[] swatches = { "colorMarkerStandard", "colorMarkerTransient", "colorMarkerSystem", "colorBookmark", "clrCustomColor" };
            Assert.Equal(new[] { Color.Red, Color.Blue, Color.LightGray, Color.FromArgb(224, 137, 0), Color.SlateBlue }, swatches.Select(name => Control<ColorSwatch>(page, name).Color));
            Assert.Equal("(700 ms)", Control<Label>(page, "lblSelectedDuration").Text);
            string[] checks = { "cbMarkersEnabled", "cbBookmarksEnabled", "chkBeaconsEnabled", "rbnBeaconColorMatchesMarker", "chkUseActiveViewForMarkerCollect" };
            // Of the five checks, only the active-view one is off by default.
            Assert.Equal(new[] { true, true, true, true, false }, checks.Select(name => Control<CheckEdit>(page, name).Checked));
        }

        [Fact]
        public void DisabledGroupGreysItsControls() {
            OptMarkers page = Page();
            // Each enable box greys only its own group. Markers off greys the system swatch and
            // the active-view check, beacons off greys the slider and the custom colour, and the
            // bookmark swatch stays enabled until its own box is cleared.
            Control<CheckEdit>(page, "cbMarkersEnabled").Checked = false;
            Control<CheckEdit>(page, "chkBeaconsEnabled").Checked = false;
            Assert.False(Control<ColorSwatch>(page, "colorMarkerSystem").Enabled);
            Assert.False(Control<CheckEdit>(page, "chkUseActiveViewForMarkerCollect").Enabled);
            Assert.False(Control<TrackBarControl>(page, "trkBeaconDuration").Enabled);
            Assert.False(Control<ColorSwatch>(page, "clrCustomColor").Enabled);
            Assert.True(Control<ColorSwatch>(page, "colorBookmark").Enabled);
            Control<CheckEdit>(page, "cbBookmarksEnabled").Checked = false;
            Assert.False(Control<ColorSwatch>(page, "colorBookmark").Enabled);
        }

        [Fact]
        public void DurationSliderUpdatesLabel() {
            OptMarkers page = Page();
            // The label follows the slider at once, without a Commit.
            Control<TrackBarControl>(page, "trkBeaconDuration").Value = 1500;
            Assert.Equal("(1500 ms)", Control<Label>(page, "lblSelectedDuration").Text);
        }

        [Fact]
        public void BeaconColourChoicesExcludeEachOther() {
            OptMarkers page = Page();
            CheckEdit matches = Control<CheckEdit>(page, "rbnBeaconColorMatchesMarker"), custom = Control<CheckEdit>(page, "rbnUseCustomBeaconColor");
            // The two check boxes work as a pair of radio buttons: checking one clears the other.
            custom.Checked = true;
            Assert.False(matches.Checked);
            matches.Checked = true;
            Assert.False(custom.Checked);
        }

        [Fact]
        public void ClickToTestStartsBeacon() {
            OptMarkers page = Page();
            Control<CheckEdit>(page, "rbnUseCustomBeaconColor").Checked = true;
            Control<ColorSwatch>(page, "clrCustomColor").Color = Color.Orange;
            Control<TrackBarControl>(page, "trkBeaconDuration").Value = 1200;
            // The private click handler is called with a null sender. With no Commit made, the
            // beacon uses the page's unsaved custom colour and duration and is printed as a gdi
            // beacon.
            typeof(OptMarkers).GetMethod("lblTest_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { null, EventArgs.Empty });
            Assert.Matches("beacon gdi at .* Orange 1200 ms", host.Printed());
        }
    }
}
