using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace Pribevio.AppSettings
{
    /// <summary>
    /// Moves control values between a form and its section of the tree. The section holds one item
    /// per control, named after the control, whose value is a CItems of the control's registered
    /// properties. "ItemValueN" stands for the Nth item of an MRU ComboBox, or the Nth cell, row by
    /// row, of an MRU DataGridView.
    /// </summary>
    public class Utilities
    {
        public static void AddPropertyToBag(CTree tree, Control ctl, string property, string formName)
        {
            CItem ctlItem= tree.Forms.Add( formName ).Items.Add( ctl.Name );
            if( !(ctlItem.Value is CItems) )
                ctlItem.Value= new CItems( tree );
            ((CItems)ctlItem.Value).Add( property );
        }

        public static void SaveAllPropertiesInBag(CTree tree, Form form, string formName)
        {
            foreach( CItem ctlItem in tree.Forms.Add( formName ).Items )
            {
                Control ctl= FindControl( form, ctlItem.Name );
                if( ctl == null || !(ctlItem.Value is CItems) ) continue;

                foreach( CItem prop in (CItems)ctlItem.Value )
                {
                    prop.Value= GetProperty( ctl, prop.Name );
                }
            }
        }

        /// <summary>
        /// A value that a control refuses is skipped, so one stale entry never stops the rest. A
        /// control that the file holds no value for is left as it is.
        /// </summary>
        public static void SetAllPropertiesFromBag(CTree tree, Form form, string formName)
        {
            foreach( CItem ctlItem in tree.Forms.Add( formName ).Items )
            {
                Control ctl= FindControl( form, ctlItem.Name );
                if( ctl == null || !(ctlItem.Value is CItems) ) continue;

                CItems props= (CItems)ctlItem.Value;
                bool inFile= false;
                foreach( CItem prop in props ) inFile |= prop.Value != null;
                if( !inFile ) continue;

                foreach( CItem prop in props )
                {
                    try
                    {
                        SetProperty( ctl, prop.Name, prop.Value );
                    }
                    catch( Exception ex )
                    {
                        Console.WriteLine( ex.Message );
                    }
                }
                // the selection of a combo box is set again once its list is restored
                if( ctl is ComboBox && props["SelectedItem"] != null && props["SelectedItem"].Value != null )
                    ((ComboBox)ctl).SelectedItem= props["SelectedItem"].Value;
            }
        }

        /// <summary>
        /// Drops the empty entries that a shorter list left in each MRU ComboBox, keeping its
        /// selection.
        /// </summary>
        public static void InitComboList(Control.ControlCollection ctls)
        {
            foreach( Control ctl in ctls )
            {
                if( ctl is ComboBox && ctl.Name.EndsWith( "MRU" ) )
                {
                    ComboBox cb= (ComboBox)ctl;
                    object selected= cb.SelectedItem;
                    for( int i= cb.Items.Count - 1; i >= 0; i-- )
                    {
                        if( Convert.ToString( cb.Items[i] ) == "" ) cb.Items.RemoveAt( i );
                    }
                    if( selected != null ) cb.SelectedItem= selected;
                }
                InitComboList( ctl.Controls );
            }
        }

        static Control FindControl(Form form, string name)
        {
            if( form.Name == name ) return form;
            if( name == "" ) return null;
            Control[] found= form.Controls.Find( name, true );
            return found.Length > 0 ? found[0] : null;
        }

        static object GetProperty(Control ctl, string property)
        {
            int n;
            if( IsItemValue( property, out n ) )
            {
                if( ctl is ComboBox )
                {
                    ComboBox cb= (ComboBox)ctl;
                    return n <= cb.Items.Count ? cb.Items[n - 1] : null;
                }
                DataGridView dgv= ctl as DataGridView;
                if( dgv != null && dgv.ColumnCount > 0 && (n - 1) / dgv.ColumnCount < dgv.RowCount )
                    return dgv[(n - 1) % dgv.ColumnCount, (n - 1) / dgv.ColumnCount].Value;
                return null;
            }
            PropertyInfo pi= ctl.GetType().GetProperty( property );
            return pi == null ? null : pi.GetValue( ctl, null );
        }

        static void SetProperty(Control ctl, string property, object value)
        {
            int n;
            if( IsItemValue( property, out n ) )
            {
                if( ctl is ComboBox )
                {
                    ComboBox cb= (ComboBox)ctl;
                    while( cb.Items.Count < n ) cb.Items.Add( "" );
                    cb.Items[n - 1]= value == null ? "" : value;
                }
                DataGridView dgv= ctl as DataGridView;
                if( dgv != null && dgv.ColumnCount > 0 && (n - 1) / dgv.ColumnCount < dgv.RowCount )
                    dgv[(n - 1) % dgv.ColumnCount, (n - 1) / dgv.ColumnCount].Value= value;
                return;
            }
            PropertyInfo pi= ctl.GetType().GetProperty( property );
            if( pi == null || !pi.CanWrite ) return;
            // values read back as text, an enum's name for example, are converted to the property's type
            if( value != null && !pi.PropertyType.IsInstanceOfType( value ) )
                value= TypeDescriptor.GetConverter( pi.PropertyType ).ConvertFrom( value );
            pi.SetValue( ctl, value, null );
        }

        static bool IsItemValue(string property, out int n)
        {
            n= 0;
            return property.StartsWith( "ItemValue" ) && int.TryParse( property.Substring( 9 ), out n ) && n > 0;
        }
    }
}
