/*
 * An options page for CodeRush editor navigation that edits settings for markers, bookmarks and
 * locator beacons. When the page is prepared, a lazily created Settings object is loaded from the
 * page storage and copied into the controls. The enabled state of the controls and the duration
 * label are then updated. Commit copies the control values back into Settings and stores them, and
 * RestoreDefaults resets Settings and refills the controls. Clicking the test label plays a beacon
 * animation inside that label, using the chosen color and duration.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElneTra
{
	public class OptMarkers : OptionsPage
	{
		private Panel panel1;
		private Label lblTest;
		private GdiLocatorBeacon beacon;
		private System.ComponentModel.IContainer components;
		private GroupBox gbBeacons;
		private GroupBox gbMarkers;
		private Label lblMarkerStandard;
		private Label lblMarkerTransient;
		private Label lblMarkerSystem;
		private DevExpress.CodeRush.UserControls.ColorSwatch colorBookmark;
		private DevExpress.CodeRush.UserControls.ColorSwatch colorMarkerSystem;
		private DevExpress.CodeRush.UserControls.ColorSwatch colorMarkerTransient;
		private DevExpress.CodeRush.UserControls.ColorSwatch colorMarkerStandard;
		private Label lblBookmark;
		private DevExpress.DXCore.Controls.XtraEditors.CheckEdit cbMarkersEnabled;
		private GroupBox gbBookmarks;
		private DevExpress.DXCore.Controls.XtraEditors.CheckEdit cbBookmarksEnabled;
		private DevExpress.DXCore.Controls.XtraEditors.CheckEdit chkUseActiveViewForMarkerCollect;
		private Panel panel2;
		private DevExpress.DXCore.Controls.XtraEditors.CheckEdit chkBeaconsEnabled;
		private Label lblSelectedDuration;
		private DevExpress.CodeRush.UserControls.ColorSwatch clrCustomColor;
		private DevExpress.DXCore.Controls.XtraEditors.CheckEdit rbnBeaconColorMatchesMarker;
		private Label lblDuration;
		private DevExpress.DXCore.Controls.XtraEditors.TrackBarControl trkBeaconDuration;
		private Label lblBeaconColor;
		private DevExpress.DXCore.Controls.XtraEditors.CheckEdit rbnUseCustomBeaconColor;
		private Settings _Settings;

	public OptMarkers()
	{
		InitializeComponent();
	}

	protected override void Initialize()
	{
		base.Initialize();
	}

	/// <summary>
	/// The category and page name together locate this page's storage, and Storage, Category and
	/// PageName are all built from them, so changing either string moves where the settings are
	/// read and written.
	/// </summary>
	public static string GetCategory()
	{
		return "Editor\\Navigation";
	}
	
	public static string GetPageName()
	{
		return "Markers";
	}
	
	/// <summary>
	/// Gives static access to the same storage that the page's events receive, so code outside the
	/// page can read these settings.
	/// </summary>
	public static DecoupledStorage Storage
	{
		get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
	}

	public override string Category
	{
		get { return GetCategory(); }
	}

	public override string PageName
	{
		get { return GetPageName(); }
	}

		/// <summary>
		/// The beacon is created with the components container, so Dispose releases it. The
		/// trackbar starts at 700 within a range of 100 to 3000, which matches the initial "(700
		/// ms)" label text. All three Enabled check boxes share one CheckedChanged handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblTest = new System.Windows.Forms.Label();
			this.beacon = new DevExpress.CodeRush.PlugInCore.GdiLocatorBeacon(this.components);
			this.gbBeacons = new System.Windows.Forms.GroupBox();
			this.gbMarkers = new System.Windows.Forms.GroupBox();
			this.chkUseActiveViewForMarkerCollect = new DevExpress.DXCore.Controls.XtraEditors.CheckEdit();
			this.cbMarkersEnabled = new DevExpress.DXCore.Controls.XtraEditors.CheckEdit();
			this.colorMarkerSystem = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.colorMarkerTransient = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.colorMarkerStandard = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.lblMarkerSystem = new System.Windows.Forms.Label();
			this.lblMarkerTransient = new System.Windows.Forms.Label();
			this.lblMarkerStandard = new System.Windows.Forms.Label();
			this.colorBookmark = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.lblBookmark = new System.Windows.Forms.Label();
			this.gbBookmarks = new System.Windows.Forms.GroupBox();
			this.cbBookmarksEnabled = new DevExpress.DXCore.Controls.XtraEditors.CheckEdit();
			this.panel2 = new System.Windows.Forms.Panel();
			this.rbnUseCustomBeaconColor = new DevExpress.DXCore.Controls.XtraEditors.CheckEdit();
			this.lblBeaconColor = new System.Windows.Forms.Label();
			this.trkBeaconDuration = new DevExpress.DXCore.Controls.XtraEditors.TrackBarControl();
			this.lblDuration = new System.Windows.Forms.Label();
			this.rbnBeaconColorMatchesMarker = new DevExpress.DXCore.Controls.XtraEditors.CheckEdit();
			this.clrCustomColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.lblSelectedDuration = new System.Windows.Forms.Label();
			this.chkBeaconsEnabled = new DevExpress.DXCore.Controls.XtraEditors.CheckEdit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.beacon)).BeginInit();
			this.gbBeacons.SuspendLayout();
			this.gbMarkers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkUseActiveViewForMarkerCollect.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbMarkersEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerSystem.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerTransient.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerStandard.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorBookmark.Properties)).BeginInit();
			this.gbBookmarks.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbBookmarksEnabled.Properties)).BeginInit();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseCustomBeaconColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkBeaconDuration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkBeaconDuration.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnBeaconColorMatchesMarker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrCustomColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkBeaconsEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			//
			// panel1
			//
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Controls.Add(this.lblTest);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(3, 167);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(524, 76);
			this.panel1.TabIndex = 9;
			//
			// lblTest
			//
			this.lblTest.BackColor = System.Drawing.SystemColors.Control;
			this.lblTest.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTest.Location = new System.Drawing.Point(0, 0);
			this.lblTest.Name = "lblTest";
			this.lblTest.Size = new System.Drawing.Size(524, 76);
			this.lblTest.TabIndex = 0;
			this.lblTest.Text = "(click to test)";
			this.lblTest.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblTest.Click += new System.EventHandler(this.lblTest_Click);
			//
			// beacon
			//
			this.beacon.Color = System.Drawing.Color.SlateBlue;
			//
			// gbBeacons
			//
			this.gbBeacons.Controls.Add(this.panel1);
			this.gbBeacons.Controls.Add(this.panel2);
			this.gbBeacons.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbBeacons.Location = new System.Drawing.Point(0, 234);
			this.gbBeacons.Name = "gbBeacons";
			this.gbBeacons.Size = new System.Drawing.Size(530, 246);
			this.gbBeacons.TabIndex = 10;
			this.gbBeacons.TabStop = false;
			this.gbBeacons.Text = "Locator Beacons";
			//
			// gbMarkers
			//
			this.gbMarkers.Controls.Add(this.chkUseActiveViewForMarkerCollect);
			this.gbMarkers.Controls.Add(this.cbMarkersEnabled);
			this.gbMarkers.Controls.Add(this.colorMarkerSystem);
			this.gbMarkers.Controls.Add(this.colorMarkerTransient);
			this.gbMarkers.Controls.Add(this.colorMarkerStandard);
			this.gbMarkers.Controls.Add(this.lblMarkerSystem);
			this.gbMarkers.Controls.Add(this.lblMarkerTransient);
			this.gbMarkers.Controls.Add(this.lblMarkerStandard);
			this.gbMarkers.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbMarkers.Location = new System.Drawing.Point(0, 0);
			this.gbMarkers.Name = "gbMarkers";
			this.gbMarkers.Size = new System.Drawing.Size(530, 154);
			this.gbMarkers.TabIndex = 11;
			this.gbMarkers.TabStop = false;
			this.gbMarkers.Text = "Markers";
			//
			// chkUseActiveViewForMarkerCollect
			//
			this.chkUseActiveViewForMarkerCollect.Location = new System.Drawing.Point(28, 130);
			this.chkUseActiveViewForMarkerCollect.Name = "chkUseActiveViewForMarkerCollect";
			this.chkUseActiveViewForMarkerCollect.Properties.Caption = "Use active text view when collecting markers";
			this.chkUseActiveViewForMarkerCollect.Size = new System.Drawing.Size(496, 18);
			this.chkUseActiveViewForMarkerCollect.TabIndex = 10;
			//
			// cbMarkersEnabled
			//
			this.cbMarkersEnabled.Location = new System.Drawing.Point(9, 19);
			this.cbMarkersEnabled.Name = "cbMarkersEnabled";
			this.cbMarkersEnabled.Properties.Caption = "Enabled";
			this.cbMarkersEnabled.Size = new System.Drawing.Size(75, 18);
			this.cbMarkersEnabled.TabIndex = 9;
			this.cbMarkersEnabled.CheckedChanged += new System.EventHandler(this.chkBeaconsEnabled_CheckedChanged);
			//
			// colorMarkerSystem
			//
			this.colorMarkerSystem.Color = System.Drawing.Color.LightGray;
			this.colorMarkerSystem.Cursor = System.Windows.Forms.Cursors.Hand;
			this.colorMarkerSystem.DropDownOnMouseHover = false;
			this.colorMarkerSystem.EditValue = "colorSwatch2";
			this.colorMarkerSystem.InternalCloseOnLostFocus = true;
			this.colorMarkerSystem.InternalCloseOnOuterMouseClick = true;
			this.colorMarkerSystem.Location = new System.Drawing.Point(100, 98);
			this.colorMarkerSystem.Name = "colorMarkerSystem";
			this.colorMarkerSystem.Properties.PopupSizeable = false;
			this.colorMarkerSystem.Properties.ShowPopupCloseButton = false;
			this.colorMarkerSystem.ShowColorName = false;
			this.colorMarkerSystem.Size = new System.Drawing.Size(152, 20);
			this.colorMarkerSystem.TabIndex = 8;
			this.colorMarkerSystem.ToolTip = null;
			//
			// colorMarkerTransient
			//
			this.colorMarkerTransient.Color = System.Drawing.Color.Blue;
			this.colorMarkerTransient.Cursor = System.Windows.Forms.Cursors.Hand;
			this.colorMarkerTransient.DropDownOnMouseHover = false;
			this.colorMarkerTransient.EditValue = "colorSwatch2";
			this.colorMarkerTransient.InternalCloseOnLostFocus = true;
			this.colorMarkerTransient.InternalCloseOnOuterMouseClick = true;
			this.colorMarkerTransient.Location = new System.Drawing.Point(100, 72);
			this.colorMarkerTransient.Name = "colorMarkerTransient";
			this.colorMarkerTransient.Properties.PopupSizeable = false;
			this.colorMarkerTransient.Properties.ShowPopupCloseButton = false;
			this.colorMarkerTransient.ShowColorName = false;
			this.colorMarkerTransient.Size = new System.Drawing.Size(152, 20);
			this.colorMarkerTransient.TabIndex = 7;
			this.colorMarkerTransient.ToolTip = null;
			//
			// colorMarkerStandard
			//
			this.colorMarkerStandard.Color = System.Drawing.Color.Red;
			this.colorMarkerStandard.Cursor = System.Windows.Forms.Cursors.Hand;
			this.colorMarkerStandard.DropDownOnMouseHover = false;
			this.colorMarkerStandard.EditValue = "colorSwatch2";
			this.colorMarkerStandard.InternalCloseOnLostFocus = true;
			this.colorMarkerStandard.InternalCloseOnOuterMouseClick = true;
			this.colorMarkerStandard.Location = new System.Drawing.Point(100, 46);
			this.colorMarkerStandard.Name = "colorMarkerStandard";
			this.colorMarkerStandard.Properties.PopupSizeable = false;
			this.colorMarkerStandard.Properties.ShowPopupCloseButton = false;
			this.colorMarkerStandard.ShowColorName = false;
			this.colorMarkerStandard.Size = new System.Drawing.Size(152, 20);
			this.colorMarkerStandard.TabIndex = 6;
			this.colorMarkerStandard.ToolTip = null;
			//
			// lblMarkerSystem
			//
			this.lblMarkerSystem.AutoSize = true;
			this.lblMarkerSystem.Location = new System.Drawing.Point(27, 101);
			this.lblMarkerSystem.Name = "lblMarkerSystem";
			this.lblMarkerSystem.Size = new System.Drawing.Size(46, 13);
			this.lblMarkerSystem.TabIndex = 2;
			this.lblMarkerSystem.Text = "System:";
			//
			// lblMarkerTransient
			//
			this.lblMarkerTransient.AutoSize = true;
			this.lblMarkerTransient.Location = new System.Drawing.Point(27, 75);
			this.lblMarkerTransient.Name = "lblMarkerTransient";
			this.lblMarkerTransient.Size = new System.Drawing.Size(56, 13);
			this.lblMarkerTransient.TabIndex = 1;
			this.lblMarkerTransient.Text = "Transient:";
			//
			// lblMarkerStandard
			//
			this.lblMarkerStandard.AutoSize = true;
			this.lblMarkerStandard.Location = new System.Drawing.Point(27, 49);
			this.lblMarkerStandard.Name = "lblMarkerStandard";
			this.lblMarkerStandard.Size = new System.Drawing.Size(55, 13);
			this.lblMarkerStandard.TabIndex = 0;
			this.lblMarkerStandard.Text = "Standard:";
			//
			// colorBookmark
			//
			this.colorBookmark.Color = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(137)))), ((int)(((byte)(0)))));
			this.colorBookmark.Cursor = System.Windows.Forms.Cursors.Hand;
			this.colorBookmark.DropDownOnMouseHover = false;
			this.colorBookmark.EditValue = "colorSwatch2";
			this.colorBookmark.InternalCloseOnLostFocus = true;
			this.colorBookmark.InternalCloseOnOuterMouseClick = true;
			this.colorBookmark.Location = new System.Drawing.Point(100, 47);
			this.colorBookmark.Name = "colorBookmark";
			this.colorBookmark.Properties.PopupSizeable = false;
			this.colorBookmark.Properties.ShowPopupCloseButton = false;
			this.colorBookmark.ShowColorName = false;
			this.colorBookmark.Size = new System.Drawing.Size(152, 20);
			this.colorBookmark.TabIndex = 9;
			this.colorBookmark.ToolTip = null;
			//
			// lblBookmark
			//
			this.lblBookmark.AutoSize = true;
			this.lblBookmark.Location = new System.Drawing.Point(27, 51);
			this.lblBookmark.Name = "lblBookmark";
			this.lblBookmark.Size = new System.Drawing.Size(57, 13);
			this.lblBookmark.TabIndex = 3;
			this.lblBookmark.Text = "Bookmark:";
			//
			// gbBookmarks
			//
			this.gbBookmarks.Controls.Add(this.cbBookmarksEnabled);
			this.gbBookmarks.Controls.Add(this.colorBookmark);
			this.gbBookmarks.Controls.Add(this.lblBookmark);
			this.gbBookmarks.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbBookmarks.Location = new System.Drawing.Point(0, 154);
			this.gbBookmarks.Name = "gbBookmarks";
			this.gbBookmarks.Size = new System.Drawing.Size(530, 80);
			this.gbBookmarks.TabIndex = 12;
			this.gbBookmarks.TabStop = false;
			this.gbBookmarks.Text = "Bookmarks";
			//
			// cbBookmarksEnabled
			//
			this.cbBookmarksEnabled.Location = new System.Drawing.Point(9, 19);
			this.cbBookmarksEnabled.Name = "cbBookmarksEnabled";
			this.cbBookmarksEnabled.Properties.Caption = "Enabled";
			this.cbBookmarksEnabled.Size = new System.Drawing.Size(75, 18);
			this.cbBookmarksEnabled.TabIndex = 10;
			this.cbBookmarksEnabled.CheckedChanged += new System.EventHandler(this.chkBeaconsEnabled_CheckedChanged);
			//
			// panel2
			//
			this.panel2.Controls.Add(this.chkBeaconsEnabled);
			this.panel2.Controls.Add(this.lblSelectedDuration);
			this.panel2.Controls.Add(this.clrCustomColor);
			this.panel2.Controls.Add(this.rbnBeaconColorMatchesMarker);
			this.panel2.Controls.Add(this.lblDuration);
			this.panel2.Controls.Add(this.trkBeaconDuration);
			this.panel2.Controls.Add(this.lblBeaconColor);
			this.panel2.Controls.Add(this.rbnUseCustomBeaconColor);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(3, 17);
			this.panel2.Margin = new System.Windows.Forms.Padding(0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(524, 150);
			this.panel2.TabIndex = 10;
			//
			// rbnUseCustomBeaconColor
			//
			this.rbnUseCustomBeaconColor.Location = new System.Drawing.Point(120, 53);
			this.rbnUseCustomBeaconColor.Name = "rbnUseCustomBeaconColor";
			this.rbnUseCustomBeaconColor.Properties.Caption = "Custom:";
			this.rbnUseCustomBeaconColor.Properties.CheckStyle = DevExpress.DXCore.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnUseCustomBeaconColor.Properties.RadioGroupIndex = 0;
			this.rbnUseCustomBeaconColor.Size = new System.Drawing.Size(116, 18);
			this.rbnUseCustomBeaconColor.TabIndex = 4;
			this.rbnUseCustomBeaconColor.TabStop = false;
			//
			// lblBeaconColor
			//
			this.lblBeaconColor.AutoSize = true;
			this.lblBeaconColor.Location = new System.Drawing.Point(24, 27);
			this.lblBeaconColor.Name = "lblBeaconColor";
			this.lblBeaconColor.Size = new System.Drawing.Size(74, 13);
			this.lblBeaconColor.TabIndex = 2;
			this.lblBeaconColor.Text = "Beacon Color:";
			//
			// trkBeaconDuration
			//
			this.trkBeaconDuration.EditValue = 700;
			this.trkBeaconDuration.Location = new System.Drawing.Point(122, 80);
			this.trkBeaconDuration.Name = "trkBeaconDuration";
			this.trkBeaconDuration.Properties.AllowFocused = false;
			this.trkBeaconDuration.Properties.LargeChange = 500;
			this.trkBeaconDuration.Properties.Maximum = 3000;
			this.trkBeaconDuration.Properties.Minimum = 100;
			this.trkBeaconDuration.Properties.SmallChange = 100;
			this.trkBeaconDuration.Properties.TickFrequency = 100;
			this.trkBeaconDuration.Size = new System.Drawing.Size(375, 45);
			this.trkBeaconDuration.TabIndex = 7;
			this.trkBeaconDuration.Value = 700;
			this.trkBeaconDuration.ValueChanged += new System.EventHandler(this.trkBeaconDuration_ValueChanged);
			//
			// lblDuration
			//
			this.lblDuration.AutoSize = true;
			this.lblDuration.Location = new System.Drawing.Point(24, 89);
			this.lblDuration.Name = "lblDuration";
			this.lblDuration.Size = new System.Drawing.Size(52, 13);
			this.lblDuration.TabIndex = 6;
			this.lblDuration.Text = "Duration:";
			//
			// rbnBeaconColorMatchesMarker
			//
			this.rbnBeaconColorMatchesMarker.Location = new System.Drawing.Point(120, 25);
			this.rbnBeaconColorMatchesMarker.Name = "rbnBeaconColorMatchesMarker";
			this.rbnBeaconColorMatchesMarker.Properties.Caption = "Match marker color";
			this.rbnBeaconColorMatchesMarker.Properties.CheckStyle = DevExpress.DXCore.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnBeaconColorMatchesMarker.Properties.RadioGroupIndex = 0;
			this.rbnBeaconColorMatchesMarker.Size = new System.Drawing.Size(222, 18);
			this.rbnBeaconColorMatchesMarker.TabIndex = 3;
			this.rbnBeaconColorMatchesMarker.TabStop = false;
			//
			// clrCustomColor
			//
			this.clrCustomColor.Color = System.Drawing.Color.SlateBlue;
			this.clrCustomColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrCustomColor.DropDownOnMouseHover = false;
			this.clrCustomColor.EditValue = "colorSwatch2";
			this.clrCustomColor.InternalCloseOnLostFocus = true;
			this.clrCustomColor.InternalCloseOnOuterMouseClick = true;
			this.clrCustomColor.Location = new System.Drawing.Point(242, 51);
			this.clrCustomColor.Name = "clrCustomColor";
			this.clrCustomColor.Properties.PopupSizeable = false;
			this.clrCustomColor.Properties.ShowPopupCloseButton = false;
			this.clrCustomColor.ShowColorName = false;
			this.clrCustomColor.Size = new System.Drawing.Size(152, 20);
			this.clrCustomColor.TabIndex = 5;
			this.clrCustomColor.ToolTip = null;
			//
			// lblSelectedDuration
			//
			this.lblSelectedDuration.AutoSize = true;
			this.lblSelectedDuration.Location = new System.Drawing.Point(137, 128);
			this.lblSelectedDuration.Name = "lblSelectedDuration";
			this.lblSelectedDuration.Size = new System.Drawing.Size(49, 13);
			this.lblSelectedDuration.TabIndex = 8;
			this.lblSelectedDuration.Text = "(700 ms)";
			//
			// chkBeaconsEnabled
			//
			this.chkBeaconsEnabled.Location = new System.Drawing.Point(6, 6);
			this.chkBeaconsEnabled.Name = "chkBeaconsEnabled";
			this.chkBeaconsEnabled.Properties.Caption = "Enabled";
			this.chkBeaconsEnabled.Size = new System.Drawing.Size(75, 18);
			this.chkBeaconsEnabled.TabIndex = 1;
			this.chkBeaconsEnabled.CheckedChanged += new System.EventHandler(this.chkBeaconsEnabled_CheckedChanged);
			//
			// OptMarkers
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.gbBeacons);
			this.Controls.Add(this.gbBookmarks);
			this.Controls.Add(this.gbMarkers);
			this.Name = "OptMarkers";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptMarkers_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptMarkers_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptMarkers_RestoreDefaults);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.beacon)).EndInit();
			this.gbBeacons.ResumeLayout(false);
			this.gbMarkers.ResumeLayout(false);
			this.gbMarkers.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkUseActiveViewForMarkerCollect.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbMarkersEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerSystem.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerTransient.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerStandard.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorBookmark.Properties)).EndInit();
			this.gbBookmarks.ResumeLayout(false);
			this.gbBookmarks.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbBookmarksEnabled.Properties)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseCustomBeaconColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkBeaconDuration.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkBeaconDuration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnBeaconColorMatchesMarker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrCustomColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkBeaconsEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Disposing components also disposes the beacon it owns.
		/// </summary>
		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing && components != null)
				components.Dispose();
			base.Dispose(aDisposing);
		}

		/// <summary>
		/// BeaconColor is always taken from the custom swatch, even when the match-marker radio is
		/// selected, so the custom color is kept for later.
		/// </summary>
		private void OptMarkers_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			Settings.BeaconsEnabled = chkBeaconsEnabled.Checked;
			Settings.BeaconColorMatchesMarker = rbnBeaconColorMatchesMarker.Checked;
			Settings.BeaconColor = clrCustomColor.Color;
			Settings.BeaconDuration = trkBeaconDuration.Value;

			Settings.MarkerStandardColor = colorMarkerStandard.Color;
			Settings.MarkerTransientColor = colorMarkerTransient.Color;
			Settings.MarkerSystemColor = colorMarkerSystem.Color;
			Settings.MarkersEnabled = cbMarkersEnabled.Checked;

			Settings.BookmarkColor = colorBookmark.Color;
			Settings.BookmarksEnabled = cbBookmarksEnabled.Checked;

			Settings.UseActiveViewForMarkerCollect = chkUseActiveViewForMarkerCollect.Checked;

			Settings.Store(ea.Storage);
		}

		/// <summary>
		/// Load must run before RefreshFromSettings fills the controls. EnableControls and
		/// UpdateDurationLabel come afterwards so they read the loaded values. The test label takes
		/// the editor's background and text colors, so the preview is shown against them.
		/// </summary>
		private void OptMarkers_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			Settings.Load(ea.Storage);
			lblTest.BackColor = CodeRush.VSSettings.BackgroundColor;
			lblTest.ForeColor = CodeRush.VSSettings.PlainText.ForegroundColor;
			RefreshFromSettings();
			EnableControls();
			UpdateDurationLabel();
		}

		private void OptMarkers_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			Settings.ResetToDefaults();
			RefreshFromSettings();
		}

		/// <summary>
		/// The custom radio is set to the inverse of the match radio, so exactly one of the two
		/// radios in group 0 is checked.
		/// </summary>
		private void RefreshFromSettings()
		{
			chkBeaconsEnabled.Checked = Settings.BeaconsEnabled;
			rbnBeaconColorMatchesMarker.Checked = Settings.BeaconColorMatchesMarker;
			rbnUseCustomBeaconColor.Checked = !rbnBeaconColorMatchesMarker.Checked;
			clrCustomColor.Color = Settings.BeaconColor;
			trkBeaconDuration.Value = Settings.BeaconDuration;

			colorMarkerStandard.Color = Settings.MarkerStandardColor;
			colorMarkerTransient.Color = Settings.MarkerTransientColor;
			colorMarkerSystem.Color = Settings.MarkerSystemColor;
			cbMarkersEnabled.Checked = Settings.MarkersEnabled;

			colorBookmark.Color = Settings.BookmarkColor;
			cbBookmarksEnabled.Checked = Settings.BookmarksEnabled;

			chkUseActiveViewForMarkerCollect.Checked = Settings.UseActiveViewForMarkerCollect;
		}

		/// <summary>
		/// Created on first access and then reused, so Load, the edits and Store all act on the
		/// same instance.
		/// </summary>
		public Settings Settings
		{
			get
			{
				if (_Settings == null)
					_Settings = new Settings();
				return _Settings;
			}
		}

		private void chkBeaconsEnabled_CheckedChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		/// <summary>
		/// Each Enabled check box greys out only its own group. The check boxes themselves stay
		/// enabled so the user can turn a group back on.
		/// </summary>
		public void EnableControls()
		{
			bool beaconsEnabled = chkBeaconsEnabled.Checked;

			rbnBeaconColorMatchesMarker.Enabled = beaconsEnabled;
			clrCustomColor.Enabled = beaconsEnabled;
			rbnUseCustomBeaconColor.Enabled = beaconsEnabled;
			trkBeaconDuration.Enabled = beaconsEnabled;
			lblDuration.Enabled = beaconsEnabled;
			lblBeaconColor.Enabled = beaconsEnabled;
			lblSelectedDuration.Enabled = beaconsEnabled;

			bool markersEnabled = cbMarkersEnabled.Checked;
			lblMarkerStandard.Enabled = markersEnabled;
			lblMarkerTransient.Enabled = markersEnabled;
			lblMarkerSystem.Enabled = markersEnabled;
			colorMarkerStandard.Enabled = markersEnabled;
			colorMarkerTransient.Enabled = markersEnabled;
			colorMarkerSystem.Enabled = markersEnabled;
			chkUseActiveViewForMarkerCollect.Enabled = markersEnabled;

			bool bookmarksEnabled = cbBookmarksEnabled.Checked;
			lblBookmark.Enabled = bookmarksEnabled;
			colorBookmark.Enabled = bookmarksEnabled;
		}

		/// <summary>
		/// For example, a trackbar value of 700 gives "(700 ms)".
		/// </summary>
		public void UpdateDurationLabel()
		{
			lblSelectedDuration.Text = string.Format("({0} ms)", trkBeaconDuration.Value);
		}

		private void trkBeaconDuration_ValueChanged(object sender, EventArgs e)
		{
			UpdateDurationLabel();
		}

		/// <summary>
		/// The match-marker choice previews in fixed red. A beacon that is still running is stopped
		/// before it restarts. For a 524x76 label, the center is (262,38), so the 150-pixel square
		/// is placed at (187,-37) and extends above and below the label.
		/// </summary>
		private void lblTest_Click(object sender, EventArgs e)
		{
			if (rbnBeaconColorMatchesMarker.Checked)
				beacon.Color = Color.Red;
			else
				beacon.Color = clrCustomColor.Color;
			beacon.Duration = trkBeaconDuration.Value;
			if (beacon.PercentRemaining > 0)
				beacon.Stop();
			const int showDiameter = 150;
			int centerX = lblTest.Width / 2;
			int centerY = lblTest.Height / 2;
			Rectangle showRectangle = new Rectangle(centerX - (showDiameter / 2), centerY - (showDiameter / 2), showDiameter, showDiameter);
			beacon.Start(lblTest.Handle, showRectangle);
		}
	}
}
