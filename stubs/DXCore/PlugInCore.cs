// Stand-in for DXCore: the plug-in base with its events, the plain beacons and the action hint.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.DXCore.Platform.Drawing;

namespace DevExpress.CodeRush.PlugInCore {
    using DevExpress.CodeRush.Core;

    public class StandardPlugIn : Component, ISupportInitialize {
        /// <summary>
        /// Unlike DXCore, this stub keeps its own static list of plug-ins: InitializePlugIn adds
        /// each one and FinalizePlugIn removes it, and Initialized returns a copy, so later adds or
        /// removes do not change an array already handed out.
        /// </summary>
        private static readonly List<StandardPlugIn> _PlugIns = new List<StandardPlugIn>();
        internal static StandardPlugIn[] Initialized { get { return _PlugIns.ToArray(); } }

        public event DefaultHandler BeginShutdown;
        public event OptionsChangedEventHandler OptionsChanged;
        public event DocumentEventHandler DocumentClosing;
        public event DocumentEventHandler DocumentOpened;
        public event MarkerEventHandler MarkerCollected;
        public event MarkerEventHandler MarkerDropped;
        public event TextDocumentEventHandler TextDocumentActivated;
        public event TextDocumentEventHandler TextDocumentDeactivated;
        public event TextViewHandler TextViewDeactivated;
        public event EditorScrolledEventHandler EditorScrolled;
        public event TextChangedEventHandler TextChanged;

        public virtual void InitializePlugIn() {
            _PlugIns.Add(this);
        }
        public virtual void FinalizePlugIn() {
            _PlugIns.Remove(this);
        }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        internal void OnBeginShutdown() { if(BeginShutdown != null) BeginShutdown(); }
        internal void OnOptionsChanged(OptionsChangedEventArgs ea) { if(OptionsChanged != null) OptionsChanged(ea); }
        internal void OnDocumentClosing(DocumentEventArgs ea) { if(DocumentClosing != null) DocumentClosing(ea); }
        internal void OnDocumentOpened(DocumentEventArgs ea) { if(DocumentOpened != null) DocumentOpened(ea); }
        internal void OnMarkerCollected(MarkerEventArgs ea) { if(MarkerCollected != null) MarkerCollected(ea); }
        internal void OnMarkerDropped(MarkerEventArgs ea) { if(MarkerDropped != null) MarkerDropped(ea); }
        internal void OnTextDocumentActivated(TextDocumentEventArgs ea) { if(TextDocumentActivated != null) TextDocumentActivated(ea); }
        internal void OnTextDocumentDeactivated(TextDocumentEventArgs ea) { if(TextDocumentDeactivated != null) TextDocumentDeactivated(ea); }
        internal void OnTextViewDeactivated(TextViewEventArgs ea) { if(TextViewDeactivated != null) TextViewDeactivated(ea); }
        internal void OnEditorScrolled(EditorScrolledEventArgs ea) { if(EditorScrolled != null) EditorScrolled(ea); }
        internal void OnTextChanged(TextChangedEventArgs ea) { if(TextChanged != null) TextChanged(ea); }
    }

    // A plain beacon: Start raises Starting, prints one line and ends by raising Stopping.
    public class AnimationFrame : Component, ISupportInitialize {
        public delegate void AnimationFrameEventHandler(AnimationFrame animationFrame);
        public event AnimationFrameEventHandler Starting;
        public event AnimationFrameEventHandler Stopping;

        public AnimationFrame(IContainer container) {
            container.Add(this);
        }
        public double StepFactor { get; set; }
        public Color Color { get; set; }
        public int Duration { get; set; }
        /// <summary>
        /// DXCore animates a beacon in the editor over its Duration, but this stub draws nothing:
        /// both events are raised at once within this call, and StepFactor is ignored.
        /// </summary>
        protected void Run(string kind, string where) {
            if(Starting != null)
                Starting(this);
            CodeRush.Output.WriteLine("beacon {0} at {1} {2} {3} ms", kind, where, Color, Duration);
            if(Stopping != null)
                Stopping(this);
        }
        /// <summary>
        /// Stop has an empty body here, because Run has already raised Stopping before it returns.
        /// </summary>
        public void Stop() {
        }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
    public class LocatorBeacon : AnimationFrame {
        public LocatorBeacon(IContainer container) : base(container) { }
        public void Start(TextView view, int line, int column) {
            Run("circle", line + ":" + column);
        }
    }
    public class CornerBeacon : AnimationFrame {
        public CornerBeacon(IContainer container) : base(container) { }
        public void Start(TextView view, SourcePoint top, SourcePoint bottom, int size) {
            Run("corner", top + "-" + bottom);
        }
    }
    public class GdiLocatorBeacon : Component, ISupportInitialize {
        public GdiLocatorBeacon(IContainer container) {
            container.Add(this);
        }
        public System.Drawing.Color Color { get; set; }
        public int Duration { get; set; }
        public int PercentRemaining { get { return 0; } }
        public void Start(IntPtr window, System.Drawing.Rectangle bounds) {
            CodeRush.Output.WriteLine("beacon gdi at {0} {1} {2} ms", bounds, Color.Name, Duration);
        }
        public void Stop() {
        }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class ActionHint : Component, ISupportInitialize {
        public ActionHint(IContainer container) {
            container.Add(this);
        }
        public System.Drawing.Color Color { get; set; }
        public int DisplayLimit { get; set; }
        public string Feature { get; set; }
        public string OptionsPath { get; set; }
        public bool ResetDisplayCountOnStartup { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// DXCore shows the hint near the editor caret, but this stub only writes Text to the
        /// output and ignores Color, DisplayLimit and the other settings.
        /// </summary>
        public void PointToCaret() {
            CodeRush.Output.WriteLine("hint \"{0}\"", Text);
        }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
