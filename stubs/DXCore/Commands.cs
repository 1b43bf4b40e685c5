// Stand-in for DXCore: actions and text commands, registered under their names when the designer code names them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.CodeRush.Menus;

namespace DevExpress.CodeRush.Core {
    public class Action : Component, ISupportInitialize {
        private static readonly Dictionary<string, Action> _Registered = new Dictionary<string, Action>();
        private string _ActionName;
        public event CommandExecuteEventHandler Execute;
        public event CheckActionAvailabilityEventHandler CheckAvailability;

        public Action(IContainer container) {
            container.Add(this);
            ToolbarItem = new ToolbarItem();
        }
        public static Action Find(string name) {
            Action action;
            return _Registered.TryGetValue(name, out action) ? action : null;
        }
        public string ActionName {
            get { return _ActionName; }
            set { _ActionName = value; _Registered[value] = this; }
        }
        public VsCommonBar CommonMenu { get; set; }
        public string Description { get; set; }
        public System.Drawing.Bitmap Image { get; set; }
        public System.Drawing.Color ImageBackColor { get; set; }
        public ToolbarItem ToolbarItem { get; private set; }
        public bool UseFeatureUI { get; set; }
        // As the IDE does on the action's key: asks CheckAvailability, then executes; false when not available.
        public bool Invoke() {
            CheckActionAvailabilityEventArgs check = new CheckActionAvailabilityEventArgs { Available = true };
            if(CheckAvailability != null)
                CheckAvailability(check);
            if(!check.Available)
                return false;
            if(Execute != null)
                Execute(new ExecuteEventArgs());
            return true;
        }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
    public class ToolbarItem {
        public bool ButtonIsPressed { get; set; }
        public string Caption { get; set; }
        public System.Drawing.Image Image { get; set; }
    }

    public class TextCommand : Component, ISupportInitialize {
        private static readonly Dictionary<string, TextCommand> _Registered = new Dictionary<string, TextCommand>();
        private string _CommandName;
        public event ExecuteEventHandler Execute;
        public event BeforeTextExpansionEventHandler BeforeExpand;
        public event AfterTextExpansionEventHandler AfterExpand;

        public TextCommand(IContainer container) {
            container.Add(this);
            Parameters = new ParameterCollection();
        }
        internal static TextCommand Find(string name) {
            TextCommand command;
            return _Registered.TryGetValue(name, out command) ? command : null;
        }
        public string CommandName {
            get { return _CommandName; }
            set { _CommandName = value; _Registered[value] = this; }
        }
        public string Description { get; set; }
        public ParameterCollection Parameters { get; private set; }
        internal void OnBeforeExpand(BeforeTextExpansionEventArgs ea) { if(BeforeExpand != null) BeforeExpand(ea); }
        internal void OnExecute(ExecuteTextCommandEventArgs ea) { if(Execute != null) Execute(ea); }
        internal void OnAfterExpand(AfterTextExpansionEventArgs ea) { if(AfterExpand != null) AfterExpand(ea); }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
    public class ParameterCollection : Collection<Parameter> {
        public bool Contains(string name) {
            return this[name] != null;
        }
        public Parameter this[string name] {
            get {
                foreach(Parameter parameter in this)
                    if(parameter.Name == name)
                        return parameter;
                return null;
            }
        }
    }
    public class IntegerParameterType {
    }
    public class Parameter {
        public Parameter(IntegerParameterType type) {
        }
        public object DefaultValue { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public bool Optional { get; set; }
        // The argument written in the template, or null for the default.
        public string Value { get; set; }
        public int ValueAsInt {
            get { return Value != null ? int.Parse(Value) : Convert.ToInt32(DefaultValue); }
        }
    }
}
