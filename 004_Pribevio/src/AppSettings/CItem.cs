using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace Pribevio.AppSettings
{
    // one config item: a name and a value, with an optional tag and description

    public class CItem {
        string _name;
        object _value;
        string _tag = "";
        string _description = "";
        internal CItems _itemParent;
        internal CTree _treeRoot;

        public CItem(string name) {
            _name = name;
        }

        public string Name {
            get { return _name; }
        }

        public object Value {
            get { return _value; }
            set { _value = value; }
        }

        public string Tag {
            get { return _tag; }
            set { _tag = (value == null) ? "" : value; }
        }

        public string Description {
            get { return _description; }
            set { _description = (value == null) ? "" : value; }
        }

        // an item without a value is taken as an empty string
        public Type OriginalType {
            get { return (_value == null) ? typeof(string) : _value.GetType(); }
        }

        // the short type name that CXmlIO writes, for example "Int32" or "CItems"
        public string TypeName {
            get { return OriginalType.Name; }
        }

        // the casts give the item's value, as CXmlIO reads it
        public static explicit operator CItems(CItem item) { return (CItems)item._value; }
        public static explicit operator CForm(CItem item) { return (CForm)item._value; }
        public static explicit operator System.Collections.ArrayList(CItem item) { return (System.Collections.ArrayList)item._value; }
        public static explicit operator System.Drawing.Color(CItem item) { return (System.Drawing.Color)item._value; }
        public static explicit operator System.Drawing.Font(CItem item) { return (System.Drawing.Font)item._value; }
        public static explicit operator System.Drawing.Size(CItem item) { return (System.Drawing.Size)item._value; }
        public static explicit operator System.Drawing.Point(CItem item) { return (System.Drawing.Point)item._value; }
        // any other value is written as its text in the current culture, which ConvertFromXmlToType reads back
        public static explicit operator string(CItem item) { return (item._value == null) ? null : Convert.ToString(item._value); }
    }

    // a collection class to hold config items

    // add attribute to use the NullCollectionEditor type editor
    [Editor(typeof(NullCollectionEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class CItems : System.Collections.CollectionBase, ICustomTypeDescriptor {
        int recentSettingIndex = 0;
        internal CTree _treeRoot;

        public CItems(CTree treeRoot) {
            _treeRoot = treeRoot;
        }

        public override string ToString() {
            // Shown on the collapsed entry, for example "3 Items".
            return Count + " Items";
        }

        public void Remove(string itemName) {
            // An unknown name makes ByName return -1, which RemoveAt rejects with an exception.
            this.RemoveAt(ByName(itemName));
            // Removal shifts later items down, so the cached position is reset rather than left
            // pointing at a different item.
            recentSettingIndex = 0;
        }

        public void Remove(int itemNumber) {
            this.RemoveAt(itemNumber);
            recentSettingIndex = 0;
        }

        /// <summary>
        /// Names stay unique only through Add; parent and tree root links are set just for newly
        /// created items.
        /// </summary>
        public CItem Add(string itemName) { // adds a new item or return the old one if it already exists
            CItem newSetting = this[itemName];
            if (newSetting == null) {
                recentSettingIndex = this.List.Add(new CItem(itemName));
                newSetting = (CItem) this.List[recentSettingIndex];
                newSetting._itemParent = this;
                newSetting._treeRoot = this._treeRoot;
            }
            return newSetting;
        }

        public CItem Add(string itemName, object val) {
            // For an existing name this overwrites the old value.
            CItem newSetting = Add(itemName);
            newSetting.Value = val;
            return newSetting;
        }

        public CItem Add(string itemName, object val, string itemTag) {
            CItem newSetting = Add(itemName);
            newSetting.Value = val;
            newSetting.Tag = itemTag;
            return newSetting;
        }

        // this is a type safe item. Particularly when we add an item
        // we know that the type is a CItem.
        public CItem this[int itemNumber] {
            get {
                return (CItem)this.List[itemNumber];
            }
            set {
                this.List[itemNumber] = value;
            }
        }

        public CItem this[string itemName] {
            get {
                int i = ByName(itemName);
                if (i == -1)
                    return null;
                return (CItem)this.List[i];
            }
            set {
                // Unlike the getter, an unknown name here indexes -1 and throws.
                this.List[ByName(itemName)] = value;
            }
        }

        // this is an internal function to return the item number for a string
        // it sets a field to remember this item. This is done because there are often
        // multiple accesses to each individual item.
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        internal int ByName(string itemName) {
            int max = this.Count;
            // The cached position is trusted only after a bounds check and a name match, so a
            // stale index just falls through to the full scan.
            if (max > 0 && recentSettingIndex < max && ((CItem)this.List[recentSettingIndex]).Name == itemName)
                return recentSettingIndex;
            int i = 0;
            foreach (CItem item in this) {
                // String == is ordinal and case-sensitive, so "Port" and "port" are different
                // items.
                if (item.Name == itemName) {
                    // Remember the hit so repeated lookups of the same name skip the scan.
                    recentSettingIndex = i;
                    return recentSettingIndex;
                }
                ++i;
            }

            // Callers must handle -1; the string getter turns it into null.
            return -1;
        }

        #region ICustomTypeDescriptor members
        // these members let us switch how things are converted. By default it uses reflection
        // but we instead use the collection interface to get all the info in the collection items.
        // That way we can add, delete, insert items as needed.

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public PropertyDescriptorCollection GetProperties(System.Attribute[] attributes) {
            // copy the items into the pd list
            System.ComponentModel.PropertyDescriptorCollection pdc = new System.ComponentModel.PropertyDescriptorCollection(null);
            // One descriptor per item, in list order, so each item shows as its own entry; an
            // empty collection yields none.
            for (int i = 0; i < this.Count; i++) {
                CItemPd pd = new CItemPd(((CItem)this[i]), attributes);
                pdc.Add(pd);
            }
            return pdc;
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public string GetClassName() {
            // Passing true skips this custom descriptor, so these calls use reflection instead of
            // recursing back into this class.
            return TypeDescriptor.GetClassName(this, true);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public AttributeCollection GetAttributes() {
            return TypeDescriptor.GetAttributes(this, true);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public string GetComponentName() {
            return TypeDescriptor.GetComponentName(this, true);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public TypeConverter GetConverter() {
            return TypeDescriptor.GetConverter(this, true);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public EventDescriptor GetDefaultEvent() {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public PropertyDescriptor GetDefaultProperty() {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public object GetEditor(Type editorBaseType) {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public EventDescriptorCollection GetEvents(System.Attribute[] attributes) {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public EventDescriptorCollection GetEvents() {
            return TypeDescriptor.GetEvents(this, true);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public object GetPropertyOwner(PropertyDescriptor pd) {
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public PropertyDescriptorCollection GetProperties() {
            return TypeDescriptor.GetProperties(this, true);
        }
        #endregion
    }

    // trick to avoid exposure of the collection editor in the UI

    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    public class NullCollectionEditor : System.Drawing.Design.UITypeEditor {
        public NullCollectionEditor() {
        }
        /// <summary>
        /// None removes the ellipsis button, so the collection editor dialog is never offered.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext parentCtrl) {
            return UITypeEditorEditStyle.None;
        }
    }
}
