/*
 * Exposes one settings section, a CForm, as a read-only PropertyDescriptor. The property is named
 * after the form, its value and type come from the form's Items collection, and it is grouped
 * under the category "Sections". Every member ignores the component argument and reads the CForm
 * captured at construction, so one instance always describes that one form.
 */
using System;
using System.Windows.Forms;
using System.Xml.XPath;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Pribevio.AppSettings
{
    internal class CFormPd:PropertyDescriptor 
    {
        private CForm _curForm;
        public CFormPd(CForm s, Attribute[] atts) : base(s.Name, atts) 
        {
            _curForm = s;
        }

        public override AttributeCollection Attributes 
        {
            get 
            { 
                return new AttributeCollection(null);
            }
        }  

        /// <summary>
        /// The component argument is ignored and the captured form's Items is always returned, so
        /// PropertyType below reports the runtime type of this same object.
        /// </summary>
        public override object GetValue(object component) 
        {
            return _curForm.Items;
        }

        public override Type PropertyType 
        {
            get 
            {
                return _curForm.Items.GetType();
            }
        }

        public override Type ComponentType 
        {
            get 
            {
                return _curForm.GetType();
            }
        }

        public override string Description 
        {
            get 
            { 
                return "Form contains " + _curForm.Items.Count + " items"; 
            }
        }

        public override string Category		
        {
            get 
            {
                return "Sections";
            }
        }

        public override string Name		
        {
            get { return _curForm.Name; }
        }

        public override string DisplayName		
        {
            get { return _curForm.Name; }
        }

        public override bool IsReadOnly		
        {
            get 
            {
                return true;
            }
        }   

        public override bool CanResetValue(object component) 
        {
            return false;
        }

        public override void ResetValue(object component) 
        {
        }

        /// <summary>
        /// Writes are dropped, which matches IsReadOnly returning true and CanResetValue returning
        /// false.
        /// </summary>
        public override void SetValue(object component, object Value) 
        {
        }

        public override bool ShouldSerializeValue(object component) 
        {
            return false;
        }
    }
}
