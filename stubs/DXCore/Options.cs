// Stand-in for DXCore: options storage, kept for the process, and the options page with DXCore's dialog around it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.PlugInCore;

namespace DevExpress.CodeRush.Core {
    public class DecoupledStorage {
        private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
        internal T Read<T>(string name, T defaultValue) {
            object value;
            return _Values.TryGetValue(name, out value) ? (T)value : defaultValue;
        }
        internal void Write(string name, object value) {
            _Values[name] = value;
        }
    }
    public class OptionsServices {
        private readonly Dictionary<string, DecoupledStorage> _Storages = new Dictionary<string, DecoupledStorage>();
        public DecoupledStorage GetStorage(string category, string pageName) {
            string key = category + "/" + pageName;
            if(!_Storages.ContainsKey(key))
                _Storages[key] = new DecoupledStorage();
            return _Storages[key];
        }
    }

    public class OptionsPageEventArgs : EventArgs {
    }
    public class OptionsPageStorageEventArgs : OptionsPageEventArgs {
        public OptionsPageStorageEventArgs(DecoupledStorage storage) { Storage = storage; }
        public DecoupledStorage Storage { get; private set; }
    }

    public class OptionsPage : UserControl, ISupportInitialize {
        public delegate void PreparePageEventHandler(object sender, OptionsPageStorageEventArgs ea);
        public delegate void CommitChangesEventHandler(object sender, OptionsPageStorageEventArgs ea);
        public delegate void RestoreDefaultsEventHandler(object sender, OptionsPageEventArgs ea);
        public event PreparePageEventHandler PreparePage;
        public event CommitChangesEventHandler CommitChanges;
        public event RestoreDefaultsEventHandler RestoreDefaults;

        public virtual string Category { get { return string.Empty; } }
        public virtual string PageName { get { return string.Empty; } }
        protected virtual void Initialize() {
        }
        private OptionsPageStorageEventArgs StorageArgs() {
            return new OptionsPageStorageEventArgs(CodeRush.Options.GetStorage(Category, PageName));
        }
        // What DXCore's options dialog does on opening the page, on OK and on Defaults.
        public void Prepare() {
            if(PreparePage != null)
                PreparePage(this, StorageArgs());
        }
        public void Commit() {
            if(CommitChanges != null)
                CommitChanges(this, StorageArgs());
            OptionsChangedEventArgs ea = new OptionsChangedEventArgs(GetType());
            foreach(StandardPlugIn plugIn in StandardPlugIn.Initialized)
                plugIn.OnOptionsChanged(ea);
        }
        public void Defaults() {
            if(RestoreDefaults != null)
                RestoreDefaults(this, new OptionsPageEventArgs());
        }
        // The options dialog, modal, with OK, Cancel and Defaults.
        public DialogResult ShowDialog() {
            using(Form dialog = new Form()) {
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                Button defaults = new Button { Text = "Defaults" };
                defaults.Click += delegate { Defaults(); };
                buttons.Controls.AddRange(new Control[] { cancel, ok, defaults });
                Dock = DockStyle.Fill;
                dialog.Text = "Options - " + Category + "\\" + PageName;
                dialog.ClientSize = new System.Drawing.Size(540, 520);
                dialog.Controls.Add(this);
                dialog.Controls.Add(buttons);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                Initialize();
                Prepare();
                DialogResult result = dialog.ShowDialog();
                dialog.Controls.Remove(this);
                if(result == DialogResult.OK)
                    Commit();
                return result;
            }
        }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
