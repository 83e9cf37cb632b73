/*
 * Keeps the named sections of a settings tree: CForms is a list of CForm found by a linear search
 * on Name, and each CForm owns a CItems built on the tree root that CForms was given. Add is the
 * way in that avoids duplicates, since it hands back an existing section instead of adding a
 * second one. CForms also describes itself to TypeDescriptor as one property per form.
 */
using System;
using System.ComponentModel;

namespace Pribevio.AppSettings
{
    // one section of the settings file, named after its form

    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class CForm {
        string _name;
        CItems _items;

        /// <summary>
        /// treeRoot goes on to the new CItems, so a form's items belong to the same tree as the
        /// form.
        /// </summary>
        public CForm(string name, CTree treeRoot) {
            _name = name;
            _items = new CItems(treeRoot);
        }

        public string Name {
            get { return _name; }
        }

        public CItems Items {
            get { return _items; }
        }
    }

    // the sections of a tree, by name

    public class CForms : System.Collections.CollectionBase, ICustomTypeDescriptor {
        /// <summary>
        /// The tree handed to every CForm that Add creates.
        /// </summary>
        internal CTree _treeRoot;

        public CForms(CTree treeRoot) {
            _treeRoot = treeRoot;
        }

        public CForm Add(string formName) { // adds a new form or return the old one if it already exists
            // The lookup comes first, so forms added through Add have distinct names; the
            // comparison is ordinal and case-sensitive, so "Main" and "main" are two forms.
            CForm form = this[formName];
            if (form == null) {
                form = new CForm(formName, _treeRoot);
                this.List.Add(form);
            }
            return form;
        }

        public void Remove(string formName) {
            // An unknown name is ignored.
            CForm form = this[formName];
            if (form != null)
                this.List.Remove(form);
        }

        /// <summary>
        /// Returns the first form whose Name matches exactly, or null when none does; each call
        /// walks the whole list.
        /// </summary>
        public CForm this[string formName] {
            get {
                foreach (CForm form in this) {
                    if (form.Name == formName)
                        return form;
                }
                return null;
            }
        }

        #region ICustomTypeDescriptor members
        // as in CItems: each form is handed out as one property through CFormPd

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public PropertyDescriptorCollection GetProperties(System.Attribute[] attributes) {
            // A null array gives an empty collection that is not read-only, so descriptors can be
            // added one at a time.
            PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
            foreach (CForm form in this) {
                // Every form is listed here; any filtering by the attributes is left to CFormPd.
                pdc.Add(new CFormPd(form, attributes));
            }
            return pdc;
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public PropertyDescriptorCollection GetProperties() {
            return GetProperties(null);
        }
        /// <summary>
        /// These members pass true so TypeDescriptor reads the class's own metadata instead of
        /// calling back into this descriptor, which would recurse.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public EventDescriptorCollection GetEvents(System.Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        /// <summary>
        /// Every descriptor is read against this collection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }
        #endregion
    }
}
