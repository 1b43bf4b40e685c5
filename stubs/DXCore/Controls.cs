// Stand-in for DXCore: the options-page controls, thin subclasses of the WinForms controls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
    // Shows its colour; a click lets the user pick another.
    public class ColorSwatch : Button {
        public ColorSwatch() {
            Properties = new ColorSwatchProperties();
            FlatStyle = FlatStyle.Flat;
        }
        public Color Color {
            get { return BackColor; }
            set { BackColor = value; }
        }
        public bool DropDownOnMouseHover { get; set; }
        public object EditValue { get; set; }
        public bool InternalCloseOnLostFocus { get; set; }
        public bool InternalCloseOnOuterMouseClick { get; set; }
        public bool ShowColorName { get; set; }
        public string ToolTip { get; set; }
        public ColorSwatchProperties Properties { get; private set; }
        protected override void OnClick(EventArgs e) {
            base.OnClick(e);
            using(ColorDialog dialog = new ColorDialog { Color = Color })
                if(dialog.ShowDialog(this) == DialogResult.OK)
                    Color = dialog.Color;
        }
    }
    public class ColorSwatchProperties : ISupportInitialize {
        public bool PopupSizeable { get; set; }
        public bool ShowPopupCloseButton { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace DevExpress.DXCore.Controls.XtraEditors.Controls {
    public enum CheckStyles { Standard, Radio }
}

namespace DevExpress.DXCore.Controls.XtraEditors {
    using DevExpress.DXCore.Controls.XtraEditors.Controls;

    // A check box; in the radio style, checking it unchecks the others of its RadioGroupIndex in its parent.
    public class CheckEdit : CheckBox {
        public CheckEdit() {
            Properties = new CheckEditProperties(this);
        }
        public CheckEditProperties Properties { get; private set; }
        private bool IsRadio { get { return Properties.CheckStyle == CheckStyles.Radio; } }
        protected override void OnCheckedChanged(EventArgs e) {
            if(Checked && IsRadio && Parent != null)
                foreach(Control control in Parent.Controls) {
                    CheckEdit other = control as CheckEdit;
                    if(other != null && other != this && other.IsRadio && other.Properties.RadioGroupIndex == Properties.RadioGroupIndex)
                        other.Checked = false;
                }
            base.OnCheckedChanged(e);
        }
        protected override void OnClick(EventArgs e) {
            if(IsRadio && Checked)
                return;
            base.OnClick(e);
        }
    }
    public class CheckEditProperties : ISupportInitialize {
        private readonly CheckEdit _Owner;
        internal CheckEditProperties(CheckEdit owner) { _Owner = owner; }
        public string Caption {
            get { return _Owner.Text; }
            set { _Owner.Text = value; }
        }
        public CheckStyles CheckStyle { get; set; }
        public int RadioGroupIndex { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    // Its EditValue waits for the end of the designer's initialization, when the range stands.
    public class TrackBarControl : TrackBar, ISupportInitialize {
        private object _PendingValue;
        private bool _Initializing;
        public TrackBarControl() {
            Properties = new TrackBarProperties(this);
        }
        public TrackBarProperties Properties { get; private set; }
        public object EditValue {
            get { return Value; }
            set {
                if(_Initializing)
                    _PendingValue = value;
                else
                    Value = Convert.ToInt32(value);
            }
        }
        void ISupportInitialize.BeginInit() {
            _Initializing = true;
        }
        void ISupportInitialize.EndInit() {
            _Initializing = false;
            if(_PendingValue != null)
                EditValue = _PendingValue;
        }
    }
    public class TrackBarProperties : ISupportInitialize {
        private readonly TrackBar _Owner;
        internal TrackBarProperties(TrackBar owner) { _Owner = owner; }
        /// <summary>
        /// This stub only stores the flag, so the track bar can still take focus. In XtraEditors,
        /// false keeps the editor from being focused.
        /// </summary>
        public bool AllowFocused { get; set; }
        public int LargeChange { get { return _Owner.LargeChange; } set { _Owner.LargeChange = value; } }
        public int Maximum { get { return _Owner.Maximum; } set { _Owner.Maximum = value; } }
        public int Minimum { get { return _Owner.Minimum; } set { _Owner.Minimum = value; } }
        public int SmallChange { get { return _Owner.SmallChange; } set { _Owner.SmallChange = value; } }
        public int TickFrequency { get { return _Owner.TickFrequency; } set { _Owner.TickFrequency = value; } }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
