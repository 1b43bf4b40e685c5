/*
 * Implements the editor's marker engine as a CodeRush plug-in. It keeps a stack of markers, which
 * are dropped through the public API or by the Marker and HardMarker text commands, plus a
 * separate collection of named bookmarks. Collecting a marker pops the top of the stack, restores
 * its position and may play a beacon animation. MarkerCollected is raised when that animation
 * stops, or at once if no beacon starts. Edits remove soft markers on lines they delete or
 * replace, and a one-second timer counts down and removes temporal markers in the active document.
 * Text expansion follows a fixed order: BeforeExpand resets state, each Execute records a
 * placeholder, and AfterExpand turns the placeholders into markers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.DXCore.Localization;

namespace ElneTra
{
    /// <summary>
    /// CodeRush Plug-In: ElneTra
    /// </summary>
    public class MarkerEnginePlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn, DevExpress.CodeRush.Core.IMarkerEngine, System.Collections.ICollection
    {
        /// <summary>
        /// Used for both coordinates of the point set each time the circle beacon starts.
        /// </summary>
        internal const int INT_MaxRadius = 75;
        /// <summary>
        /// Name pattern for positions stored during an expansion; index 1 gives "$Marker1Pos$".
        /// DropMarkerDuringExpansion stores under this name and DropExpandedMarkers reads back with
        /// the same pattern, so the two must stay in step.
        /// </summary>
        private const string STR_MARKER_POS = "$Marker{0}Pos$";
        private const float FLT_LineHeightPercentageStart = 0.7f;
        private DevExpress.CodeRush.Core.TextCommand txtCmdMarker;
        private DevExpress.CodeRush.Core.TextCommand txtCmdHardMarker;
        private DevExpress.CodeRush.PlugInCore.LocatorBeacon bcnCircle;
        private DevExpress.CodeRush.PlugInCore.CornerBeacon bcnCorner;
        /// <summary>
        /// Ticks once a second, and only while the active document holds at least one temporal
        /// marker; each tick stops it and re-enables it only if markers remain.
        /// </summary>
        private System.Windows.Forms.Timer tmrCheckTemporalMarkers;
        private DevExpress.CodeRush.Core.Action actCollectMarker;
        private DevExpress.CodeRush.PlugInCore.ActionHint actHntCollectMarker;
        private System.ComponentModel.IContainer components;

        private System.Drawing.Color _MarkerCollectStartColor = System.Drawing.Color.SlateBlue;
        private PointF _MarkerCollectPointF;
        /// <summary>
        /// Cached from the text view each time StartBeacon runs.
        /// </summary>
        private int _TextViewLineHeight;
        /// <summary>
        /// Static, so all instances and markers share one settings object; the Settings property
        /// creates it lazily.
        /// </summary>
        private static Settings _Settings;
        private MarkerStack _Stack;
        /// <summary>
        /// Marker whose beacon is still animating; BeaconAnimationStopping raises MarkerCollected
        /// for it and then clears it.
        /// </summary>
        private IMarker _CollectingMarker;
        /// <summary>
        /// Set only by the collect action, so the MarkerCollected handler points this hint at the
        /// caret once and then clears it.
        /// </summary>
        private ActionHint _PostFeedbackActionHint;
        /// <summary>
        /// Counts Execute calls within the current expansion; the BeforeExpand handlers reset it to
        /// 0, so the first marker of each expansion is number 1.
        /// </summary>
        private static int _MarkerIndex;
        private static BookmarkCollection _BookmarksCollection;
        /// <summary>
        /// Name of the bookmark last added or visited, and the starting point for next/previous
        /// navigation; null or empty means navigation restarts at the first bookmark.
        /// </summary>
        private static string _CurrentBookmarkIndexName;
        private DevExpress.CodeRush.Core.Action actClearMarkers;
        /// <summary>
        /// Holds the stack count captured when an expansion begins.
        /// </summary>
        private static int _MarkerCount;

        public MarkerEnginePlugIn()
        {
            // The plugin must call InitializeComponent in its constructor
            InitializeComponent();

            // Must follow InitializeComponent, because actHntCollectMarker is created there and
            // would still be null before it.
            LoadUserInterfaceText();
        }

        private void LoadUserInterfaceText()
        {
            // Put all calls to Loc.GetString inside this function to allow easy inclusion of resource file in future revisions
            actHntCollectMarker.Text = Loc.GetString(567, "Collect Marker");
        }

        /// <summary>
        /// Registers this instance as the marker engine; the bookmark collection is created once
        /// DXCore reports it has loaded, unless the Bookmarks property has already built it.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            EventNexus.DXCoreLoaded += new DXCoreLoadedEventHandler(EventNexus_DXCoreLoaded);

            // Register new Marker Engine
            CodeRush.Interfaces.RegisterMarkerEngine(this);

        }

        /// <summary>
        /// Drops the settings and the marker stack so the next access rebuilds them empty; the
        /// static bookmark collection is kept.
        /// </summary>
        public override void FinalizePlugIn()
        {
            _Settings = null;
            _Stack = null;
            EventNexus.DXCoreLoaded -= new DXCoreLoadedEventHandler(EventNexus_DXCoreLoaded);
            // Free Marker Engine
            CodeRush.Interfaces.UnregisterMarkerEngine();

            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Component Designer support - 
        /// do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.CodeRush.Core.Parameter _MarkerParameter1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
            DevExpress.CodeRush.Core.Parameter _HardMarkerParameter1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerEnginePlugIn));
            this.txtCmdMarker = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.txtCmdHardMarker = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.bcnCircle = new DevExpress.CodeRush.PlugInCore.LocatorBeacon(this.components);
            this.bcnCorner = new DevExpress.CodeRush.PlugInCore.CornerBeacon(this.components);
            this.tmrCheckTemporalMarkers = new System.Windows.Forms.Timer(this.components);
            this.actCollectMarker = new DevExpress.CodeRush.Core.Action(this.components);
            this.actHntCollectMarker = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.actClearMarkers = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdMarker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdHardMarker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bcnCircle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bcnCorner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCollectMarker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntCollectMarker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actClearMarkers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // txtCmdMarker
            // 
            this.txtCmdMarker.CommandName = "Marker";
            this.txtCmdMarker.Description = "Drops a soft transient marker. You can pass an optional integer parameter to spec" +
                "ify life in seconds.";
            _MarkerParameter1.DefaultValue = ((object)(0));
            _MarkerParameter1.Description = "The life of this marker (in seconds)";
            _MarkerParameter1.Name = "lifeInSeconds";
            _MarkerParameter1.Optional = true;
            this.txtCmdMarker.Parameters.Add(_MarkerParameter1);
            this.txtCmdMarker.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdMarker_Execute);
            this.txtCmdMarker.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdMarker_AfterExpand);
            this.txtCmdMarker.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdMarker_BeforeExpand);
            // 
            // txtCmdHardMarker
            // 
            this.txtCmdHardMarker.CommandName = "HardMarker";
            this.txtCmdHardMarker.Description = "Drops a hard standard marker. You can pass an optional integer parameter to speci" +
                "fy life in seconds.";
            _HardMarkerParameter1.DefaultValue = ((object)(0));
            _HardMarkerParameter1.Description = "The life of this marker (in seconds)";
            _HardMarkerParameter1.Name = "lifeInSeconds";
            _HardMarkerParameter1.Optional = true;
            this.txtCmdHardMarker.Parameters.Add(_HardMarkerParameter1);
            this.txtCmdHardMarker.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdHardMarker_Execute);
            this.txtCmdHardMarker.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdHardMarker_AfterExpand);
            this.txtCmdHardMarker.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdHardMarker_BeforeExpand);
            // 
            // bcnCircle
            // 
            this.bcnCircle.StepFactor = -1D;
            this.bcnCircle.Starting += new DevExpress.CodeRush.PlugInCore.AnimationFrame.AnimationFrameEventHandler(this.bcnCircle_Starting);
            this.bcnCircle.Stopping += new DevExpress.CodeRush.PlugInCore.AnimationFrame.AnimationFrameEventHandler(this.BeaconAnimationStopping);
            // 
            // bcnCorner
            // 
            this.bcnCorner.StepFactor = -1D;
            this.bcnCorner.Stopping += new DevExpress.CodeRush.PlugInCore.AnimationFrame.AnimationFrameEventHandler(this.BeaconAnimationStopping);
            // 
            // tmrCheckTemporalMarkers
            // 
            this.tmrCheckTemporalMarkers.Interval = 1000;
            this.tmrCheckTemporalMarkers.Tick += new System.EventHandler(this.tmrCheckTemporalMarkers_Tick);
            // 
            // actCollectMarker
            // 
            this.actCollectMarker.ActionName = "MarkerCollect";
            this.actCollectMarker.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCollectMarker.Description = "Collects the marker at the top of the stack";
            this.actCollectMarker.Image = ((System.Drawing.Bitmap)(resources.GetObject("actCollectMarker.Image")));
            this.actCollectMarker.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCollectMarker.ToolbarItem.ButtonIsPressed = false;
            this.actCollectMarker.ToolbarItem.Caption = null;
            this.actCollectMarker.ToolbarItem.Image = null;
            this.actCollectMarker.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCollectMarker_Execute);
            this.actCollectMarker.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actCollectMarker_CheckAvailability);
            // 
            // actHntCollectMarker
            // 
            this.actHntCollectMarker.Color = System.Drawing.Color.SlateBlue;
            this.actHntCollectMarker.DisplayLimit = 4;
            this.actHntCollectMarker.Feature = "Navigation";
            this.actHntCollectMarker.OptionsPath = null;
            this.actHntCollectMarker.ResetDisplayCountOnStartup = false;
            this.actHntCollectMarker.Text = "Collect Marker";
            // 
            // actClearMarkers
            // 
            this.actClearMarkers.ActionName = "MarkerClearAll";
            this.actClearMarkers.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actClearMarkers.Description = "Clears all markers";
            this.actClearMarkers.Image = ((System.Drawing.Bitmap)(resources.GetObject("actClearMarkers.Image")));
            this.actClearMarkers.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actClearMarkers.ToolbarItem.ButtonIsPressed = false;
            this.actClearMarkers.ToolbarItem.Caption = null;
            this.actClearMarkers.ToolbarItem.Image = null;
            this.actClearMarkers.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actClearMarkers_Execute);
            this.actClearMarkers.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actClearMarkers_CheckAvailability);
            // 
            // MarkerEnginePlugIn
            // 
            this.BeginShutdown += new DevExpress.CodeRush.Core.DefaultHandler(this.MarkerEnginePlugIn_BeginShutdown);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.MarkerEnginePlugIn_OptionsChanged);
            this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.MarkerEnginePlugIn_DocumentClosing);
            this.DocumentOpened += new DevExpress.CodeRush.Core.DocumentEventHandler(this.MarkerEnginePlugIn_DocumentOpened);
            this.MarkerCollected += new DevExpress.CodeRush.Core.MarkerEventHandler(this.MarkerEnginePlugIn_MarkerCollected);
            this.TextDocumentDeactivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.MarkerEnginePlugIn_TextDocumentDeactivated);
            this.TextDocumentActivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.MarkerEnginePlugIn_TextDocumentActivated);
            this.MarkerDropped += new DevExpress.CodeRush.Core.MarkerEventHandler(this.MarkerEnginePlugIn_MarkerDropped);
            this.TextViewDeactivated += new DevExpress.CodeRush.Core.TextViewHandler(this.MarkerEnginePlugIn_TextViewDeactivated);
            this.EditorScrolled += new DevExpress.CodeRush.Core.EditorScrolledEventHandler(this.MarkerEnginePlugIn_EditorScrolled);
            this.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.MarkerEnginePlugIn_TextChanged);
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdMarker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCmdHardMarker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bcnCircle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bcnCorner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actCollectMarker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntCollectMarker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actClearMarkers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        /// <summary>
        /// Leaves Handled false, so the key falls through, both when the caret is in a snippet
        /// field (the shortcut goes back to the IDE) and when the stack is empty.
        /// </summary>
        private void actCollectMarker_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
        {
            ea.Handled = false;
            if (CodeRush.Caret.InCodeSnippetField())
            {
                CodeRush.Key.SendShortcutToIDE = true;
                return;
            }
            if (Count == 0)
                return;
            // Set before Collect, because Collect may raise MarkerCollected synchronously when no
            // beacon starts, and the handler needs the hint already in place.
            _PostFeedbackActionHint = actHntCollectMarker;
            Collect();
            ea.Handled = true;
        }

        /// <summary>
        /// Available only with a non-empty stack; the feature UI is suppressed when the marker on
        /// top is hidden.
        /// </summary>
        private void actCollectMarker_CheckAvailability(DevExpress.CodeRush.Core.CheckActionAvailabilityEventArgs ea)
        {
            ea.Available = (Count > 0);
            if (Count > 0)
            {
                IMarker marker = Stack.Peek();
                actCollectMarker.UseFeatureUI = !marker.Hidden;
            }
        }

        private void bcnCircle_Starting(DevExpress.CodeRush.PlugInCore.AnimationFrame animationFrame)
        {
            _MarkerCollectPointF = new PointF(INT_MaxRadius, INT_MaxRadius);
        }

        /// <summary>
        /// Shared by the circle and corner beacons. The null check stops a second event when
        /// Collect already raised MarkerCollected itself. After GotoBookmark starts a beacon, this
        /// also raises MarkerCollected for the bookmark.
        /// </summary>
        private void BeaconAnimationStopping(DevExpress.CodeRush.PlugInCore.AnimationFrame animationFrame)
        {
            if (_CollectingMarker == null)
                return;
            OnMarkerCollected(_CollectingMarker);
            _CollectingMarker = null;
        }


        /// <summary>
        /// Returns the stack's markers for one document, matched by reference and sorted by line
        /// and column. The result is a fresh array, so callers may remove markers from the stack
        /// while looping over it. It is empty, never null, for a null document or when nothing
        /// matches.
        /// </summary>
        private DevExpress.CodeRush.Core.IMarker[] GetMarkers(DevExpress.CodeRush.Core.TextDocument document)
        {
            DevExpress.CodeRush.Core.IMarker[] result = new DevExpress.CodeRush.Core.IMarker[0];

            if (document == null)
                return result;

            ArrayList filteredList = new ArrayList();

            for (int index = 0; index < Stack.Count; index++)
            {
                DevExpress.CodeRush.Core.IMarker marker = Stack[index];
                if (marker.TextDocument == document)
                    filteredList.Add(marker);
            }

            if (filteredList.Count == 0)
                return result;

            filteredList.Sort(new MarkerCompareByLineAndColumn());

            result = new DevExpress.CodeRush.Core.IMarker[filteredList.Count];
            filteredList.CopyTo(result);

            return result;
        }
        /// <summary>
        /// Builds the range from the anchor to the active point and returns its LogicalRange; a
        /// null marker yields SourceRange.Empty.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourceRange GetLogicalRange(ISelectionMarker selectionMarker)
        {
            if (selectionMarker == null)
                return DevExpress.CodeRush.StructuralParser.SourceRange.Empty;

            DevExpress.CodeRush.StructuralParser.SourceRange range = new DevExpress.CodeRush.StructuralParser.SourceRange(selectionMarker.AnchorLine, selectionMarker.AnchorColumn, selectionMarker.Line, selectionMarker.Column);
            return range.LogicalRange;
        }

        /// <summary>
        /// Stops the countdown, then writes all bookmarks to the stored bookmarks file.
        /// </summary>
        private void MarkerEnginePlugIn_BeginShutdown()
        {
            tmrCheckTemporalMarkers.Stop();
            new StoredBookmarks(Bookmarks).SaveToFile(BookmarkCollection.StoredBookmarksFile);
        }

        /// <summary>
        /// Tells each marker and bookmark in the closing document about it. DocumentOpened later
        /// re-attaches only markers whose TextDocument is null, matching them by file name.
        /// </summary>
        private void MarkerEnginePlugIn_DocumentClosing(DevExpress.CodeRush.Core.DocumentEventArgs ea)
        {
            TextDocument document = ea.Document as TextDocument;
            if (document == null)
                return;
            for (int index = Stack.Count - 1; index >= 0; index--)
            {
                if (Stack[index].TextDocument == document)
                    ((IMarkerHelper)Stack[index]).TextDocumentClosing();
            }

            foreach(Bookmark bookmark in Bookmarks)
            {
                if (bookmark.TextDocument == document)
                    ((IMarkerHelper)bookmark).TextDocumentClosing();
            }
        }

        /// <summary>
        /// File names are compared with ==, which is case-sensitive, unlike the case-insensitive
        /// comparison in IsMarkerOnTop.
        /// </summary>
        private void MarkerEnginePlugIn_DocumentOpened(DevExpress.CodeRush.Core.DocumentEventArgs ea)
        {
            TextDocument document = ea.Document as TextDocument;
            if (document == null)
                return;
            foreach (DevExpress.CodeRush.Core.IMarker marker in Stack)
            {
                if ((marker.TextDocument == null) && (marker.FileName == document.FullName))
                    ((IMarkerHelper)marker).TextDocumentOpening(document);
            }

            foreach (Bookmark bookmark in Bookmarks)
            {
                if ((bookmark.TextDocument == null) && (bookmark.FileName == document.FullName))
                    ((IMarkerHelper)bookmark).TextDocumentOpening(document);
            }
        }

        /// <summary>
        /// Scrolling, view deactivation and text changes all end any running beacon animation.
        /// </summary>
        private void MarkerEnginePlugIn_EditorScrolled(DevExpress.CodeRush.Core.EditorScrolledEventArgs ea)
        {
            StopBeacon();
        }

        private void MarkerEnginePlugIn_MarkerCollected(DevExpress.CodeRush.Core.MarkerEventArgs ea)
        {
            if (_PostFeedbackActionHint == null)
                return;
            _PostFeedbackActionHint.PointToCaret();
            _PostFeedbackActionHint = null;
        }

        /// <summary>
        /// Starts the countdown if the active document now holds a temporal marker.
        /// </summary>
        private void MarkerEnginePlugIn_MarkerDropped(DevExpress.CodeRush.Core.MarkerEventArgs ea)
        {
            StartTimerIfNecessary(CodeRush.Documents.ActiveTextDocument);
        }

        private void MarkerEnginePlugIn_TextChanged(DevExpress.CodeRush.Core.TextChangedEventArgs ea)
        {
            StopBeacon();

            // Changes made by an expansion are skipped here; expansion markers are positioned by
            // DropExpandedMarkers afterwards.
            if (CodeRush.TextExpansions.IsExpanding)
                return;

            // Formatting moves text without the user editing it, so markers are redrawn instead of
            // removed.
            if (CodeRush.Documents.Formatting)
            {
                HandleTextChangesDuringFormat(ea);
                return;
            }

            DevExpress.CodeRush.Core.IMarker[] documentMarkers = GetMarkers(ea.TextDocument);
            if (documentMarkers.Length == 0)
                return;
            TextView view = CodeRush.TextViews.Active;
            if (view == null)
                return;

            SourcePoint caretPoint = view.Caret.SourcePoint;

            if (!ea.Deletion.IsPoint)
            {
                int elementStartLine = ea.Deletion.Start.Line;
                int elementEndLine = ea.Deletion.End.Line;
                if (ea.Deletion.End.Offset == 1)
                    elementEndLine -= 1;
                foreach (Marker marker in documentMarkers)
                {
                    if (marker.Style == MarkerStyle.Standard)
                        continue;

                    // Checks the marker's recent line first, then its recent anchor line; either
                    // one falling inside the span triggers the same caret and line-count rule.
                    if ((marker.RecentLine >= elementStartLine) && (marker.RecentLine <= elementEndLine))
                    {
                        if (caretPoint.Line != marker.RecentLine)
                            if (ea.Deletion.Start.Line != ea.Deletion.End.Line)
                                RemoveMarker(marker);
                            else
                                continue;
                        else
                            RemoveMarker(marker);
                    }
                    else if ((marker.RecentAnchorLine >= elementStartLine) && (marker.RecentAnchorLine <= elementEndLine))
                    {
                        if (caretPoint.Line != marker.RecentAnchorLine)
                            if (ea.Deletion.Start.Line != ea.Deletion.End.Line)
                                RemoveMarker(marker);
                            else
                                continue;
                        else
                            RemoveMarker(marker);
                    }
                }
            }
            // Insertions test marker.Line rather than RecentLine, and the Standard-style exclusion
            // is folded into the same condition.
            if (!ea.Insertion.IsPoint)
            {
                int elementStartLine = ea.Insertion.Start.Line;
                int elementEndLine = ea.Insertion.End.Line;
                if (ea.Insertion.End.Offset == 1)
                    elementEndLine -= 1;
                foreach (Marker marker in documentMarkers)
                {
                    if ((marker.Style != MarkerStyle.Standard) && (marker.Line >= elementStartLine) && (marker.Line <= elementEndLine))
                    {
                        if (caretPoint.Line != marker.Line)
                            if (ea.Insertion.Start.Line != ea.Insertion.End.Line)
                                RemoveMarker(marker);
                            else
                                continue;
                        else
                            RemoveMarker(marker);
                    }
                }
            }
        }
        /// <summary>
        /// For each marker whose line falls between the top and bottom of the inserted range,
        /// re-creates its adornment and resets any virtual spaces. A point insertion changes
        /// nothing.
        /// </summary>
        private void HandleTextChangesDuringFormat(DevExpress.CodeRush.Core.TextChangedEventArgs ea)
        {
            DevExpress.CodeRush.StructuralParser.SourceRange insertion = ea.Insertion;
            if (insertion.IsPoint)
                return;

            DevExpress.CodeRush.Core.IMarker[] documentMarkers = GetMarkers(ea.TextDocument);
            if (documentMarkers.Length == 0)
                return;
            foreach (Marker marker in documentMarkers)
            {
                int markerLine = marker.Line;
                if (markerLine < insertion.Top.Line)
                    continue;

                if (markerLine > insertion.Bottom.Line)
                    continue;

                marker.RemoveAdornment();
                marker.AddAdornment();
                if (marker.VirtualSpaces != 0)
                    marker.ResetVirtualSpaces();
            }
        }

        /// <summary>
        /// The countdown follows the active document: activation restarts it if needed, and
        /// deactivation stops it.
        /// </summary>
        private void MarkerEnginePlugIn_TextDocumentActivated(DevExpress.CodeRush.Core.TextDocumentEventArgs ea)
        {
            StartTimerIfNecessary(ea.TextDocument);
        }

        private void MarkerEnginePlugIn_TextDocumentDeactivated(DevExpress.CodeRush.Core.TextDocumentEventArgs ea)
        {
            tmrCheckTemporalMarkers.Stop();
        }

        private void MarkerEnginePlugIn_TextViewDeactivated(DevExpress.CodeRush.Core.TextViewEventArgs ea)
        {
            StopBeacon();
        }

        /// <summary>
        /// Each tick stops the timer first, so it runs again only if re-enabled at the end. A
        /// temporal marker with 2 seconds left reads 1 after the first tick and 0 after the second,
        /// and is removed on the third. Every marker not removed, temporal or not, is decremented
        /// and keeps the timer enabled.
        /// </summary>
        private void tmrCheckTemporalMarkers_Tick(object sender, EventArgs e)
        {
            tmrCheckTemporalMarkers.Stop();
            DevExpress.CodeRush.Core.TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;
            DevExpress.CodeRush.Core.IMarker[] documentMarkers = GetMarkers(document);
            if (documentMarkers.Length == 0)
                return;
            bool refreshViews = false;
            bool activateTimer = false;
            foreach (DevExpress.CodeRush.Core.IMarker marker in documentMarkers)
            {
                if (marker.Temporal && (marker.SecondsRemaining <= 0))
                {
                    refreshViews = true;
                    RemoveMarker(marker);
                }
                else
                {
                    activateTimer = true;
                    marker.SecondsRemaining -= 1;
                }
            }
            if (refreshViews)
            {
                // Views are refreshed at most once per tick, and only when a marker was removed.
                document.RefreshViews();
            }
            if (activateTimer)
            {
                tmrCheckTemporalMarkers.Enabled = true;
            }
        }

        /// <summary>
        /// The HardMarker command records a Standard-style placeholder; the Marker command records
        /// a Transient one.
        /// </summary>
        private void txtCmdHardMarker_Execute(DevExpress.CodeRush.Core.ExecuteTextCommandEventArgs ea)
        {
            DropMarkerDuringExpansion(txtCmdHardMarker, MarkerStyle.Standard, ea);
        }

        /// <summary>
        /// Placeholders become markers only after expansion, when the final positions are known;
        /// the countdown starts afterwards so new temporal markers are included.
        /// </summary>
        private void txtCmdMarker_AfterExpand(DevExpress.CodeRush.Core.AfterTextExpansionEventArgs ea)
        {
            DropExpandedMarkers(ea);

            StartTimerIfNecessary(ea.TextDocument);
        }

        /// <summary>
        /// Returns false for a null view or marker, an Invisible marker, or when beacons are
        /// disabled. Callers take false to mean MarkerCollected must be raised at once. A selection
        /// marker with a selection gets the corner beacon spanning the range's top to bottom; any
        /// other marker gets the circle at its line and column.
        /// </summary>
        private bool StartBeacon(DevExpress.CodeRush.Core.TextView textView, IMarker marker)
        {
            if (textView == null)
                return false;
            if (marker == null)
                return false;

            bool hasSelection = false;
            ISelectionMarker selectionMarker = null;

            if (marker is ISelectionMarker)
            {
                selectionMarker = (ISelectionMarker)marker;
                hasSelection = selectionMarker.HasSelection;
            }

            if (marker.Style == MarkerStyle.Invisible)
                return false;

            if (Settings.BeaconsEnabled == false)
                return false;

            SetBeaconColor(marker);
            _TextViewLineHeight = textView.LineHeight;

            if (hasSelection == true)
            {
                SourceRange range = new SourceRange(selectionMarker.AnchorLine, selectionMarker.AnchorColumn, selectionMarker.Line, selectionMarker.Column);
                SourcePoint topPoint = range.Top;
                SourcePoint bottomPoint = range.Bottom;
                bcnCorner.Start(textView, topPoint, bottomPoint, 26);
            }
            else
            {
                bcnCircle.Start(textView, marker.Line, marker.Column);
            }
            return true;
        }
        /// <summary>
        /// A null document yields no markers, so the timer is left untouched.
        /// </summary>
        private void StartTimerIfNecessary(DevExpress.CodeRush.Core.TextDocument document)
        {
            DevExpress.CodeRush.Core.IMarker[] documentMarkers = GetMarkers(document);
            foreach (DevExpress.CodeRush.Core.IMarker marker in documentMarkers)
            {
                if (marker.Temporal)
                {
                    tmrCheckTemporalMarkers.Start();
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the previous expansion's placeholders so indices and stored position names
        /// restart at 1.
        /// </summary>
        private void txtCmdMarker_BeforeExpand(DevExpress.CodeRush.Core.BeforeTextExpansionEventArgs ea)
        {
            _MarkerCount = Count;
            _MarkerIndex = 0;
            _MarkerPlaceholders.Clear();
        }

        private void txtCmdMarker_Execute(DevExpress.CodeRush.Core.ExecuteTextCommandEventArgs ea)
        {
            DropMarkerDuringExpansion(txtCmdMarker, MarkerStyle.Transient, ea);
        }

        /// <summary>
        /// Created lazily; FinalizePlugIn nulls it, so the next access loads a fresh instance.
        /// </summary>
        public static Settings Settings
        {
            get
            {
                if (_Settings == null)
                    _Settings = new Settings();
                return _Settings;
            }
        }
        /// <summary>
        /// Created lazily. Drop and DropSelection pass _Stack to undo units only after touching
        /// this property, so the field is set by then.
        /// </summary>
        private MarkerStack Stack
        {
            get 
            {
                if (_Stack == null) 
                    _Stack = new MarkerStack();
                return _Stack;
            }
        }

        /// <summary>
        /// Static and created lazily; it outlives FinalizePlugIn because only _Settings and _Stack
        /// are cleared there.
        /// </summary>
        internal BookmarkCollection Bookmarks
        {
            get
            {
                if (_BookmarksCollection == null)
                    _BookmarksCollection = new BookmarkCollection(true);
                return _BookmarksCollection;
            }
        }

        private void EventNexus_DXCoreLoaded(DevExpress.CodeRush.Core.DXCoreLoadedEventArgs ea)
        {
            if (_BookmarksCollection == null)
                _BookmarksCollection = new BookmarkCollection(true);
        }

        /// <summary>
        /// Raises the engine-wide event and also reports use of the navigation feature.
        /// </summary>
        private void OnMarkerCollected(IMarker marker)
        {
            EventNexus.OnMarkerCollected(new MarkerEventArgs(marker));
            EventNexus.OnFeatureInvoked("Navigation", "Collect Marker");
        }

        private void OnMarkerDropped(IMarker marker)
        {
            EventNexus.OnMarkerDropped(new MarkerEventArgs(marker));
            EventNexus.OnFeatureInvoked("Navigation", "Drop Marker");
        }

        /// <summary>
        /// Null is ignored. Concrete Marker instances are cleaned up even when they are not on the
        /// stack. A second call for the same marker repeats the CleanUp but finds nothing to
        /// remove.
        /// </summary>
        private void RemoveMarker(DevExpress.CodeRush.Core.IMarker marker)
        {
            if (marker == null)
                return;

            Marker remover = marker as Marker;
            if (remover != null)
                remover.CleanUp();

            if (Stack.Contains(marker))
                Stack.Remove(marker);
        }

        private void RemoveMarker(int index)
        {
            DevExpress.CodeRush.Core.IMarker marker = Stack[index];
            RemoveMarker(marker);
        }

        /// <summary>
        /// Beacon colours follow the marker's style colour when that option is on and a marker is
        /// given; otherwise they use the configured beacon colour. Duration always comes from
        /// settings.
        /// </summary>
        private void SetBeaconColor(IMarker marker)
        {
            if ((Settings.BeaconColorMatchesMarker) && (marker != null))
            {
                bcnCircle.Color = DevExpress.DXCore.Platform.Drawing.Color.ConvertFrom(GetGdiMarkerColor(marker));
                bcnCorner.Color = DevExpress.DXCore.Platform.Drawing.Color.ConvertFrom(GetGdiMarkerColor(marker));
            }
            else
            {
                bcnCircle.Color = DevExpress.DXCore.Platform.Drawing.Color.ConvertFrom(Settings.BeaconColor);
                bcnCorner.Color = DevExpress.DXCore.Platform.Drawing.Color.ConvertFrom(Settings.BeaconColor);
            }
            bcnCircle.Duration = Settings.BeaconDuration;
            bcnCorner.Duration = Settings.BeaconDuration;
        }

        private void StopBeacon()
        {
            bcnCircle.Stop();
            bcnCorner.Stop();
        }

        /// <summary>
        /// Maps a style to its configured colour. Invisible gives Color.Empty, any style not listed
        /// gives Gray, and a null marker throws.
        /// </summary>
        public static System.Drawing.Color GetGdiMarkerColor(IMarker marker)
        {
            if (marker == null)
                throw new System.ArgumentNullException("marker");

            switch (marker.Style)
            {
                case MarkerStyle.Standard:
                    return MarkerEnginePlugIn.Settings.MarkerStandardColor;
                case MarkerStyle.Transient:
                    return MarkerEnginePlugIn.Settings.MarkerTransientColor;
                case MarkerStyle.System:
                    return MarkerEnginePlugIn.Settings.MarkerSystemColor;
                case MarkerStyle.Invisible:
                    return System.Drawing.Color.Empty;
                case MarkerStyle.Bookmark:
                    return MarkerEnginePlugIn.Settings.BookmarkColor;
            }

            return System.Drawing.Color.Gray;
        }

        /// <summary>
        /// Returns null on an empty stack. _CollectingMarker is set before StartBeacon so the
        /// Stopping handler can find it. If no beacon starts, the event is raised here and the
        /// field is cleared. The view position is cleaned up in both cases.
        /// </summary>
        public IMarker Collect()
        {
            if (Count == 0)
                return null;

            IMarker removedMarker = Stack.Pop();
            TextView view = removedMarker.RestorePosition();
            if (removedMarker.Style != MarkerStyle.Invisible)
                removedMarker.Invalidate();

            _CollectingMarker = removedMarker;
            if (StartBeacon(view, removedMarker) == false)
            {
                OnMarkerCollected(removedMarker);
                _CollectingMarker = null;
            }

            Marker remover = removedMarker as Marker;
            if (remover != null)
                remover.CleanUpViewPosition();

            return removedMarker;
        }

        /// <summary>
        /// A marker counts as already on top when its file name (case-insensitive), line and offset
        /// match the top; column and style are ignored. Drop uses this to avoid pushing the same
        /// spot twice in a row.
        /// </summary>
        private bool IsMarkerOnTop(MarkerStack stack, IMarker marker)
        {
            if (stack == null)
                return false;
            if (stack.IsEmpty)
                return false;

            IMarker currentMarker = stack.Peek();
            if (currentMarker == null)
                return false;
            return ((string.Compare(currentMarker.FileName, marker.FileName, true) == 0) &&
                (currentMarker.Line == marker.Line) &&
                (currentMarker.Offset == marker.Offset));
        }

        /// <summary>
        /// Also compares anchor line and anchor offset; a top marker that is not a selection marker
        /// never matches.
        /// </summary>
        private bool IsMarkerOnTop(MarkerStack stack, ISelectionMarker marker)
        {
            if (stack == null)
                return false;
            if (stack.IsEmpty)
                return false;

            ISelectionMarker currentMarker = stack.Peek() as ISelectionMarker;
            if (currentMarker == null)
                return false;
            return ((string.Compare(currentMarker.FileName, marker.FileName, true) == 0) &&
                (currentMarker.Line == marker.Line) &&
                (currentMarker.Offset == marker.Offset) &&
                (currentMarker.AnchorLine == marker.AnchorLine) &&
                (currentMarker.AnchorOffset == marker.AnchorOffset));
        }

        /// <summary>
        /// Returns null for a null document or when markers are disabled. A duplicate of the top
        /// returns the existing top without pushing, adding undo or raising MarkerDropped.
        /// </summary>
        public IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
        {
            if (document == null)
                return null;

            if (Settings.MarkersEnabled == false)
                return null;

            IMarker newMarker = new Marker(document, line, column, style, lifeSpan, hidden);

            if (IsMarkerOnTop(Stack, newMarker))
                return Stack.Peek();

            Stack.Push(newMarker);
            if (undoable)
                CodeRush.UndoStack.Add(new MarkerUndoUnit(_Stack, newMarker));
            if (newMarker.Style != MarkerStyle.Invisible)
                newMarker.Invalidate();

            OnMarkerDropped(newMarker);
            return newMarker;
        }

        /// <summary>
        /// Same rules as Drop, with anchors included in the duplicate check; here the marker is
        /// invalidated before the undo unit is added.
        /// </summary>
        public DevExpress.CodeRush.Core.ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
        {
            if (document == null)
                return null;

            if (Settings.MarkersEnabled == false)
                return null;

            IMarker newMarker = new Marker(document, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden);

            if (IsMarkerOnTop(Stack, (DevExpress.CodeRush.Core.ISelectionMarker)newMarker))
                return Stack.Peek() as DevExpress.CodeRush.Core.ISelectionMarker;

            Stack.Push(newMarker);
            if (newMarker.Style != MarkerStyle.Invisible)
                newMarker.Invalidate();

            if (undoable)
                CodeRush.UndoStack.Add(new MarkerUndoUnit(_Stack, newMarker));
            OnMarkerDropped(newMarker);
            return (DevExpress.CodeRush.Core.ISelectionMarker)newMarker;
        }

        public void Remove(IMarker marker)
        {
            RemoveMarker(marker);
        }

        /// <summary>
        /// Like Collect, but a selection marker is dropped before RestorePosition moves the caret,
        /// so it records the position being left. Unlike Collect, it does not clean up the view
        /// position.
        /// </summary>
        public IMarker Swap()
        {
            if (Stack.IsEmpty)
                return null;

            IMarker removedMarker = Stack.Pop();
            CodeRush.Markers.DropSelection();
            TextView view = removedMarker.RestorePosition();
            if (removedMarker.Style != MarkerStyle.Invisible)
                removedMarker.Invalidate();

            _CollectingMarker = removedMarker;
            if (StartBeacon(view, removedMarker) == false)
            {
                OnMarkerCollected(removedMarker);
                _CollectingMarker = null;
            }
            return removedMarker;
        }

        #region Bookmarks
        /// <summary>
        /// Picks the smallest unused positive number as the name: with "1", "2" and "4" present it
        /// uses "3".
        /// </summary>
        public void AddBookmark(TextDocument document, int line, int column)
        {
            int index = 1;
            while (Bookmarks[index.ToString()] != null)
                index++;

            string name = index.ToString();
            ToggleBookmark(name, document, line, column);
        }

        /// <summary>
        /// Empty names and disabled bookmarks are ignored. An existing bookmark with this name is
        /// removed first, without moving the view or showing a beacon. If the new bookmark equals
        /// it, the call ends there, which toggles it off. If the new bookmark equals one under
        /// another name, that one is removed and nothing is added. Otherwise the new bookmark is
        /// added and becomes current.
        /// </summary>
        public void ToggleBookmark(string indexName, TextDocument document, int line, int column)
        {
            if (string.IsNullOrEmpty(indexName))
                return;

            if (Settings.BookmarksEnabled == false)
                return;

            Bookmark currentMarker = Bookmarks[indexName];
            if (currentMarker != null)
            {
                RemoveBookmark(currentMarker, false, false);
                if (_CurrentBookmarkIndexName == currentMarker.IndexName)
                    _CurrentBookmarkIndexName = string.Empty;
            }

            Bookmark newMarker = null;

            // When the active view has a selection, the bookmark also keeps the selection anchor.
            TextViewSelection selection = document.ActiveView.Selection;
            if (selection != null && selection.Exists)
                newMarker = new Bookmark(indexName, document, new SourcePoint(line, column), selection.AnchorSourcePoint);
            else
                newMarker = new Bookmark(indexName, document, line, column);

            if (currentMarker != null && IsMarkersEqual(currentMarker, newMarker))
                return;

            // The loop returns right after removing, so the collection is not enumerated again
            // once it has changed.
            foreach (Bookmark marker in Bookmarks)
            {
                if (IsMarkersEqual(marker, newMarker))
                {
                    RemoveBookmark(marker, false, false);
                    return;
                }
            }

            Bookmarks.Add(newMarker);
            Bookmarks[indexName].Invalidate();
            _CurrentBookmarkIndexName = indexName;
        }
        /// <summary>
        /// An unknown name gives null, which the overload below ignores.
        /// </summary>
        public void GotoBookmark(string indexName)
        {
            if (string.IsNullOrEmpty(indexName))
                return;
            Bookmark bookmark = Bookmarks[indexName];
            GotoBookmark(bookmark);
        }

        /// <summary>
        /// Static and shared by the static DropMarkerDuringExpansion; it holds placeholders between
        /// the Execute and AfterExpand handlers.
        /// </summary>
        static MarkerPlaceholderCollection _MarkerPlaceholders = new MarkerPlaceholderCollection();

        /// <summary>
        /// Invisible bookmarks are skipped. Setting _CollectingMarker means MarkerCollected is
        /// raised for the bookmark when its beacon stops. The bookmark becomes current whether or
        /// not a beacon started.
        /// </summary>
        private void GotoBookmark(Bookmark bookmark)
        {
            if ((bookmark == null) || (bookmark.Style == MarkerStyle.Invisible))
                return;

            TextView view = bookmark.RestorePosition();
            _CollectingMarker = bookmark;
            if (StartBeacon(view, bookmark) == false)
                _CollectingMarker = null;

            _CurrentBookmarkIndexName = bookmark.IndexName;
        }

        /// <summary>
        /// With no current bookmark, this jumps to the first bookmark instead of stepping.
        /// </summary>
        public void GotoNextBookmark()
        {
            if (string.IsNullOrEmpty(_CurrentBookmarkIndexName))
            {
                SetFirstBookmark();
                return;
            }
            Bookmark marker = Bookmarks.Next(_CurrentBookmarkIndexName);
            GotoBookmark(marker);
        }

        public void GotoPreviousBookmark()
        {
            if (string.IsNullOrEmpty(_CurrentBookmarkIndexName))
            {
                SetFirstBookmark();
                return;
            }
            Bookmark marker = Bookmarks.Previous(_CurrentBookmarkIndexName);
            GotoBookmark(marker);
        }

        private void SetFirstBookmark()
        {
            if (Bookmarks.Count == 0)
                return;
            Bookmark marker = Bookmarks[0];
            GotoBookmark(marker);
        }

        /// <summary>
        /// Compares file name (case-sensitive), line, offset, style, column and hidden flag;
        /// anchors and bookmark names are not compared.
        /// </summary>
        private bool IsMarkersEqual(IMarker oldMarker, IMarker newMarker)
        {
            if (oldMarker.FileName != newMarker.FileName)
                return false;
            if (oldMarker.Line != newMarker.Line)
                return false;
            if (oldMarker.Offset != newMarker.Offset)
                return false;
            if (oldMarker.Style != newMarker.Style)
                return false;
            if (oldMarker.Column != newMarker.Column)
                return false;
            if (oldMarker.Hidden != newMarker.Hidden)
                return false;
            return true;
        }

        /// <summary>
        /// Moves the current name to the previous bookmark; when there is none, current becomes
        /// null, which navigation treats like empty.
        /// </summary>
        private void SetCurrentPreviousBookmark(string currentName)
        {
            if (string.IsNullOrEmpty(currentName))
                return;

            Bookmark previousMarker = Bookmarks.Previous(currentName);
            if (previousMarker == null)
            {
                _CurrentBookmarkIndexName = null;
                return;
            }

            _CurrentBookmarkIndexName = previousMarker.IndexName;
        }

        private void SetCurrentPreviousBookmark(Bookmark currentMarker)
        {
            if (currentMarker == null)
                return;

            SetCurrentPreviousBookmark(currentMarker.IndexName);
        }

        /// <summary>
        /// Removes the named bookmark. If the name is not found, it removes the current bookmark,
        /// or the first one when there is no current. The current name moves back one bookmark
        /// before removal, so navigation continues from its neighbour. This public path restores
        /// the view and shows a beacon.
        /// </summary>
        public void RemoveBookmark(string indexName)
        {
            Bookmark currentBookmark = Bookmarks[indexName];
            if (currentBookmark != null)
            {
                SetCurrentPreviousBookmark(currentBookmark);
                RemoveBookmark(currentBookmark);
                return;
            }

            if (Bookmarks.Count == 0)
                return;

            currentBookmark = Bookmarks[_CurrentBookmarkIndexName];
            if (currentBookmark == null)
                currentBookmark = Bookmarks[0];
            if (currentBookmark == null)
                return;

            SetCurrentPreviousBookmark(currentBookmark);
            RemoveBookmark(currentBookmark);
        }

        private void RemoveBookmark(Bookmark bookmark)
        {
            RemoveBookmark(bookmark, true);
        }

        private void RemoveBookmark(Bookmark bookmark, bool showBeacon)
        {
            RemoveBookmark(bookmark, showBeacon, true);
        }

        /// <summary>
        /// Only the three-argument form can skip both the view change and the beacon;
        /// ToggleBookmark uses it with both turned off.
        /// </summary>
        private void RemoveBookmark(Bookmark bookmark, bool showBeacon, bool canChangeViewPosition)
        {
            if (bookmark == null)
                return;
            TextView view = null;
            if (canChangeViewPosition)
                view = bookmark.RestorePosition();

            if (showBeacon && view != null)
                StartBeacon(view, bookmark);

            bookmark.Invalidate();
            Bookmarks.Remove(bookmark);
        }
        #endregion

        /// <summary>
        /// Count, indexing, copying, synchronization and enumeration all pass straight through to
        /// the marker stack, which defines order and range checks.
        /// </summary>
        public int Count
        {
            get { return Stack.Count; }
        }

        public IMarker Top
        {
            get
            {
                if (!Stack.IsEmpty)
                    return Stack.Peek();
                return null;
            }
        }

        public IMarker this[int index]
        {
            get 
            { 
                return Stack[index];
            }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)Stack).CopyTo(array, index);
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)Stack).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)Stack).SyncRoot; }
        }

        public IEnumerator GetEnumerator()
        {
            return Stack.GetEnumerator();
        }

        /// <summary>
        /// Same reset as the Marker command's BeforeExpand handler.
        /// </summary>
        private void txtCmdHardMarker_BeforeExpand(DevExpress.CodeRush.Core.BeforeTextExpansionEventArgs ea)
        {
            _MarkerCount = Count;
            _MarkerIndex = 0;
            _MarkerPlaceholders.Clear();
        }

        /// <summary>
        /// Numbers each marker command in an expansion and stores a named position for it. It
        /// records a placeholder with the insertion point, the lifeInSeconds parameter (0 when
        /// absent) and the saved view position. Two commands in one expansion store "$Marker1Pos$"
        /// and "$Marker2Pos$" with placeholders numbered 1 and 2.
        /// </summary>
        public static void DropMarkerDuringExpansion(DevExpress.CodeRush.Core.TextCommand textCommand, MarkerStyle markerStyle, DevExpress.CodeRush.Core.ExecuteTextCommandEventArgs ea)
        {
            if (_MarkerPlaceholders == null)
                return;
            _MarkerIndex++;
            ea.StorePosition(string.Format(STR_MARKER_POS, _MarkerIndex), true);
            int lifeSpan = 0;
            if ((textCommand != null) && (textCommand.Parameters != null) && (textCommand.Parameters.Contains("lifeInSeconds")))
                lifeSpan = textCommand.Parameters["lifeInSeconds"].ValueAsInt;
            MarkerPlaceholder placeholder = new MarkerPlaceholder(_MarkerIndex, ea.TextDocument, ea.InsertionPoint.Line, ea.InsertionPoint.Offset, lifeSpan, markerStyle, false, CodeRush.TextViews.SavePosition(ea.TextView));
            _MarkerPlaceholders.Add(placeholder);
        }

        /// <summary>
        /// Walks from the highest index down, reading each stored position after expansion so
        /// markers land on the final text. Example: with _MarkerIndex 2 it reads "$Marker2Pos$" and
        /// then "$Marker1Pos$". Missing positions and placeholders whose number does not match are
        /// skipped. Markers are added straight to the stack with an undo unit, without the
        /// duplicate check or the MarkerDropped event used by Drop. If markers are disabled, it
        /// returns before clearing, leaving placeholders for the next BeforeExpand to clear.
        /// </summary>
        public void DropExpandedMarkers(DevExpress.CodeRush.Core.AfterTextExpansionEventArgs ea)
        {
            if (Settings.MarkersEnabled == false)
                return;
            if (_MarkerPlaceholders.Count == 0)
                return;
            for (int i = _MarkerIndex - 1; i >= 0; i--)
            {
                EditPoint markerPoint = ea.GetPosition(string.Format(STR_MARKER_POS, i + 1));
                if (markerPoint == null)
                    continue;

                MarkerPlaceholder placeholder = _MarkerPlaceholders[i];
                if (placeholder.MarkerIndex != i + 1)
                    continue;

                DevExpress.CodeRush.Core.IMarker marker = new Marker(placeholder.TextDocument, markerPoint.Line, markerPoint.Offset, placeholder.MarkerStyle, placeholder.LifeSpan, placeholder.Hidden, placeholder.ViewPosition);
                if (marker != null)
                {
                    Stack.Add(marker);
                    CodeRush.UndoStack.Add(new MarkerUndoUnit(_Stack, marker));
                }
            }
            _MarkerPlaceholders.Clear();
        }

        private void txtCmdHardMarker_AfterExpand(DevExpress.CodeRush.Core.AfterTextExpansionEventArgs ea)
        {
            DropExpandedMarkers(ea);
            StartTimerIfNecessary(ea.TextDocument);
        }

        /// <summary>
        /// Reacts only when the markers options page changed; it reloads settings and passes them
        /// to every bookmark and stacked marker.
        /// </summary>
        private void MarkerEnginePlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptMarkers)) == false)
                return;
            Settings.Load();
            foreach (Bookmark bookmark in Bookmarks)
            {
                bookmark.OnSettingsChanged(Settings);
            }
            foreach (Marker marker in Stack)
            {
                marker.OnSettingsChanged(Settings);
            }
        }

        private void actClearMarkers_CheckAvailability(DevExpress.CodeRush.Core.CheckActionAvailabilityEventArgs ea)
        {
            ea.Available = (Count > 0);
        }

        /// <summary>
        /// Repaints visible markers and cleans each one up, then empties the stack in one call,
        /// with no undo units or events. Clearing once after the loop, rather than removing inside
        /// it, leaves the stack unchanged while it is being enumerated.
        /// </summary>
        private void actClearMarkers_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
        {
            foreach (DevExpress.CodeRush.Core.IMarker marker in Stack)
            {
                if (marker.Style != MarkerStyle.Invisible)
                    marker.Invalidate();
                Marker m = marker as Marker;
                if (m != null)
                {
                    m.CleanUpViewPosition();
                    m.CleanUp();
                }
            }
            Stack.Clear();
        }
    }
}
