/*
 * Maps the controls of a Windows Forms form onto a settings tree and moves their values to and
 * from an XML file. CItemPd exposes one stored item as an editable PropertyDescriptor. CHostForm
 * is built around one form and a CTree. SetControl walks the control hierarchy and registers, for
 * each recognized control type, which properties are stored under the section _formName. LoadFrom
 * and SaveAs redo that registration on every call through SetFormControls, and point the tree at
 * the requested file only for the length of the call. They then copy values from the tree into the
 * controls, or from the controls into the tree. The static Init can add a context menu whose items
 * run the open and save dialogs.
 */
using System;
using System.Windows.Forms;
using System.Xml.XPath;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using Pribevio.Compression;

namespace Pribevio.AppSettings
{
	internal class CItemPd:PropertyDescriptor 
	{
        private CItem _curItem;
		public CItemPd(CItem s, Attribute[] atts):base(s.Name, atts) 
		{
            _curItem = s;
		}
		public override AttributeCollection Attributes 
		{
			get 
			{ 
				return new AttributeCollection(null);
			}
		}

		/// <summary>
		/// Like every member here, this ignores component and works on the captured item, so the
		/// descriptor returns the same value whatever object is passed.
		/// </summary>
		public override object GetValue(object component) 
		{
            return _curItem.Value;
		}

		public override Type PropertyType 
		{
            get 
            {
                // Reports the item's OriginalType, not the runtime type of Value.
                return _curItem.OriginalType;
            }
		}

		public override Type ComponentType 
		{
            get 
            {
                return _curItem.GetType();
            }
		}

		public override string Description 
		{
            get 
            { 
                // Example: an item with TypeName "Int32", Value 5 and an empty Description gives
                // "Int32, 5"; a non-empty Description is added on a second line.
                if( _curItem.Description.Length == 0 )
                    return _curItem.TypeName + ", " + _curItem.Value;

                return _curItem.TypeName + ", " + _curItem.Value + "\n" + _curItem.Description; 
            }
		}

		public override string Name		
		{
            get 
            { 
                return _curItem.Name; 
            }
		}

		public override string DisplayName		
		{
            get 
            { 
                return _curItem.Name; 
            }
		}

		public override bool IsReadOnly		
		{
            get 
            {
                return false;
            }
		}

		public override bool CanResetValue(object component) 
		{
			return true;
		}

		public override void ResetValue(object component) 
		{
		}

        public override void SetValue(object component, object Value)
        {
           // The new value goes straight into the item; nothing here converts it to OriginalType.
           _curItem.Value= Value;
        }

		public override bool ShouldSerializeValue(object component) 
		{
			return false;
		}
	}





    /// <summary>
    /// Summary description for CHostForm.
    /// </summary>
    public class CHostForm
    {
        /// <summary>
        /// Extension used for default file names, dialog filters and names given without one;
        /// static, so it is shared by every instance and is changed through
        /// CiFormSettingsCtrl.fileExt.
        /// </summary>
        internal static string fileExt= "xml";
        /// <summary>
        /// Passed to CTree.Init together with the file name in NewFormSettings; static, so it is
        /// shared by every instance and set through CiFormSettingsCtrl.filePath.
        /// </summary>
        internal static string filePath= "*";


        /// <summary>
        /// Holds the stored values for the current file; CXmlIO and CiFormSettingsCtrl read this
        /// field directly.
        /// </summary>
        internal CTree   _tree;
        private Form     _form;
        /// <summary>
        /// Section name under which this form's controls are stored; it defaults to the form's
        /// Name.
        /// </summary>
        string           _formName;

        /// <summary>
        /// Set only when Init builds the context menu; the menu handlers read and write it, and it
        /// is never shown.
        /// </summary>
        private TextBox txtLastFileName;
        /// <summary>
        /// True while LoadFrom runs; SaveAs returns false during that time, so a save started
        /// during a load does nothing.
        /// </summary>
        private bool    bLoading;


        public CHostForm( Form frmIn, string sFileName )
        {
            NewFormSettings( frmIn, sFileName, "" );
        }
        public CHostForm( Form frmIn )
        {
            NewFormSettings( frmIn, "", "" );
        }
        public CHostForm( Form frmIn, string sFileName, string sFormNameIn )
        {
            NewFormSettings( frmIn, sFileName, sFormNameIn );
        }

        public void NewFormSettings( Form frmIn, string sFileName, string sFormNameIn )
        {
            try
            {
                // An empty name becomes the executable's name with fileExt, for example "app.exe"
                // gives "app.xml" with the default extension.
                if( sFileName.Length == 0 ) 
                    sFileName= System.IO.Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath) + "." + fileExt;
            }
            catch(Exception ex)
            {
                Console.Write( ex.ToString() );
            }

            // Reached with an empty name only if the lookup above threw; "Config" plus the current
            // fileExt is used instead.
            if( sFileName.Length == 0 ) sFileName= "Config." + fileExt;

            _form= frmIn;
            if(sFormNameIn.Length == 0)
                sFormNameIn= _form.Name;
            _formName= sFormNameIn;
 
            // Every call replaces the tree, so values held for a previous file are discarded
            // before CTree.Init gets the path and the file name.
            _tree= new CTree();
            _tree.Init( filePath, sFileName );

        }


        /// <summary>
        /// Registers each direct child; container branches in SetControl call back into this
        /// method, so every level below ctls is covered.
        /// </summary>
        internal void SetControls( System.Windows.Forms.Control.ControlCollection ctls )
        {
            foreach( System.Windows.Forms.Control ctl in ctls )
            {
                SetControl( ctl );
            }
        }

        /// <summary>
        /// Walks the base-type chain starting with the control's own type; for a ComboBox and
        /// refType ListControl it checks ComboBox, then ListControl, and returns true.
        /// </summary>
        bool isBaseType( System.Windows.Forms.Control ctl, Type refType )
        {
            Type t = ctl.GetType();
            while( t != null )
            {
                if( t == refType ) return true;

                t= t.BaseType;
            }

            return false;
        }


        /// <summary>
        /// Chooses one branch by the control's type in the order written, and the first test that
        /// matches wins, so a type that fits two tests only gets the earlier branch. Some tests
        /// compare the direct base type, some the exact type, some only the type's Name, and one
        /// the whole chain through isBaseType. A control whose type matches none of them is
        /// skipped, together with its children.
        /// </summary>
        internal void SetControl( System.Windows.Forms.Control ctl )
        {
            Type componentType= ctl.GetType();

            // all container classes
            if( componentType.BaseType == typeof(System.Windows.Forms.UserControl) )
            {
                // Only classes derived directly from UserControl match; their children are
                // registered, but none of the user control's own properties.
                SetControls( ctl.Controls );
            }
            else
            // windows
            if( componentType.BaseType == typeof(System.Windows.Forms.Form) )
            {
                // For form classes derived directly from Form, the window state is always stored,
                // while position and size are stored only for a normal window with a sizable
                // border.
                Utilities.AddPropertyToBag( _tree, ctl, "WindowState", _formName);
                FormBorderStyle borderStyle= ((Form)ctl).FormBorderStyle;
                // Example: a maximized form, or one with a FixedDialog border, stores only
                // WindowState.
                if( ((Form)ctl).WindowState == System.Windows.Forms.FormWindowState.Normal &&
                    borderStyle != FormBorderStyle.Fixed3D && 
                    borderStyle != FormBorderStyle.FixedDialog && 
                    borderStyle != FormBorderStyle.FixedSingle &&
                    borderStyle != FormBorderStyle.FixedToolWindow )
                {
                    Utilities.AddPropertyToBag( _tree, ctl, "Left", _formName);
                    Utilities.AddPropertyToBag( _tree, ctl, "Top", _formName);
                    Utilities.AddPropertyToBag( _tree, ctl, "Width", _formName);
                    Utilities.AddPropertyToBag( _tree, ctl, "Height", _formName);
                }
            }
            else
            // textbox
            if( componentType.BaseType == typeof(System.Windows.Forms.TextBoxBase) ||
                componentType.BaseType == typeof(System.Windows.Forms.TextBox))
            {
                // TextBox derives directly from TextBoxBase, so the first test catches it; the
                // second test catches classes derived directly from TextBox.
                TextBoxBase tb= (System.Windows.Forms.TextBoxBase)ctl;
                // Text boxes whose names start with "txz" are left out. The length is tested
                // first, so Substring never runs on a name shorter than three characters.
                if( ctl.Name.Length >= 3 && 
                    ctl.Name.Substring(0, 3) == "txz" )
                {
                        return;
                }
                    
                Utilities.AddPropertyToBag( _tree, ctl, "Text", _formName);
            }
            else
            // numeric textbox
            if( componentType.Name == "NumericTextBox" )
            {
                // Matched by type name alone, so any class named NumericTextBox that no earlier
                // test caught stores its Text.
                Utilities.AddPropertyToBag( _tree, ctl, "Text", _formName);
            }
            else
            // DataGridView
            if( componentType.Name == "DataGridView" )
            {
                // The grid's size is stored; for names ending in "MRU", one ItemValue property per
                // cell is registered below.
                Utilities.AddPropertyToBag( _tree, ctl, "RowCount", _formName);
                Utilities.AddPropertyToBag( _tree, ctl, "ColumnCount", _formName);

                if( ctl.Name.EndsWith( "MRU" ) )
                {
                    DataGridView dgv= (DataGridView)ctl;
                    // Registers ItemValue1 to ItemValueN, where N is columns times rows: a grid
                    // with 2 columns and 3 rows gives ItemValue1 to ItemValue6. The counts are
                    // read at registration time.
                    for( int i= 1; i <= (dgv.ColumnCount * dgv.RowCount); i++ )
                    {
                        Utilities.AddPropertyToBag( _tree, ctl, "ItemValue" + i.ToString(), _formName );
                    }
                }
            }
            else
            // Custom rtf
            if( componentType.Name == "RichTextBoxSegmented" )
            {
                Utilities.AddPropertyToBag( _tree, ctl, "Text", _formName);
            }
            else
            // check box
            if( componentType == typeof(System.Windows.Forms.CheckBox) )
            {
                Utilities.AddPropertyToBag( _tree, ctl, "Checked", _formName);
            }
            else
            // radiu button
            if( componentType == typeof(System.Windows.Forms.RadioButton) )
            {
                Utilities.AddPropertyToBag( _tree, ctl, "Checked", _formName);
            }
            else
            // ComboBox
            if( isBaseType( ctl, typeof(System.Windows.Forms.ListControl) ) )
            {
                // Any class derived from ListControl, such as ComboBox or ListBox, stores
                // SelectedItem.
                Utilities.AddPropertyToBag( _tree, ctl, "SelectedItem", _formName);
                // For names ending in "MRU", one ItemValue entry is registered per item currently
                // in the list, ItemValue1 up to ItemValue followed by the item count.
                if( ctl.Name.EndsWith( "MRU" ) )
                {
                    ComboBox cb= (ComboBox)ctl;
                    for( int i= 1; i <= (cb.Items.Count); i++ )
                    {
                        Utilities.AddPropertyToBag( _tree, ctl, "ItemValue" + i.ToString(), _formName );
                    }
                }
            }
            else
            // groupbox
            if( componentType == typeof(System.Windows.Forms.GroupBox) )
            {
                SetControls( ctl.Controls );
            }
            else
            // TableLayoutPanel
            if( componentType == typeof(System.Windows.Forms.TableLayoutPanel) )
            {
                SetControls( ctl.Controls );
            }
            else
            // SplitContainer
            if( componentType == typeof(System.Windows.Forms.SplitContainer) )
            {
                Utilities.AddPropertyToBag( _tree, ctl, "SplitterDistance", _formName);
                // Unnamed panels are named Panel1 and Panel2 before their children are registered,
                // so both panels carry a name.
                if( ctl.Controls.Count == 2 )
                {
                    if( ctl.Controls[0].Name == "" ) ctl.Controls[0].Name= "Panel1";
                    if( ctl.Controls[1].Name == "" ) ctl.Controls[1].Name= "Panel2";
                }
                SetControls( ctl.Controls );
            }
            else
            // splitter panel
            if( componentType == typeof(System.Windows.Forms.SplitterPanel) )
            {
                SetControls( ctl.Controls );
            }
            else
            // panel
            if( componentType == typeof(System.Windows.Forms.Panel) )
            {
                SetControls( ctl.Controls );
            }
            else
            // NumericUpDown
            if( componentType == typeof(System.Windows.Forms.NumericUpDown) )
            {
                Utilities.AddPropertyToBag( _tree, ctl, "Value", _formName);
            }
            else
            // TabControl
            if( componentType == typeof(System.Windows.Forms.TabControl) )
            {
                Utilities.AddPropertyToBag( _tree, ctl, "SelectedIndex", _formName);
                SetControls( ctl.Controls );
            }
            else
            // tab page
            if( componentType == typeof(System.Windows.Forms.TabPage) )
            {
                SetControls( ctl.Controls );
            }
            else
            // ToolStrip
            if( componentType == typeof(System.Windows.Forms.ToolStrip) )
            {
                ToolStrip s= (ToolStrip)ctl;
                // Only the three hosted item types below are descended into; their inner controls
                // go through SetControl like any other control.
                foreach( ToolStripItem item in s.Items )
                {
                    if( item.GetType() == typeof(ToolStripControlHost) )
                    {                        
                        ToolStripControlHost cHost= (ToolStripControlHost)item;
                        SetControl( cHost.Control );
                    }
                    if( item.GetType() == typeof(ToolStripComboBox) )
                    {
                        ToolStripComboBox cbx= (ToolStripComboBox)item;
                        // An unnamed inner ComboBox or TextBox takes the tool strip item's name,
                        // so its values are stored under that name.
                        if( cbx.ComboBox.Name == "" ) 
                            cbx.ComboBox.Name= cbx.Name;
                        SetControl( cbx.ComboBox );
                    }
                    if( item.GetType() == typeof(ToolStripTextBox) )
                    {
                        ToolStripTextBox tb= (ToolStripTextBox)item;
                        if( tb.TextBox.Name == "" ) 
                            tb.TextBox.Name= tb.Name;
                        SetControl( tb.TextBox );
                    }
                }
            }
            else
            // main form itself
            if( componentType == typeof(System.Windows.Forms.Form) )
            {
                // Reached only for an instance of Form itself, not a subclass; its children are
                // registered, but no window properties.
                SetControls( ctl.Controls );
            }

        }

        public CTree Tree
        {
            get { return _tree; }
        }
 
        /// <summary>
        /// Drops this form's section from the tree and registers it again, so the section reflects
        /// the controls as they are now. SetControl(frm) stores the window properties of a direct
        /// Form subclass but does not descend into it, so SetControls then registers the children.
        /// </summary>
        private void SetFormControls( Control frm )
        {
            _tree.Forms.Remove( _formName );

            SetControl( frm );
            SetControls( frm.Controls );
        }

        private void InitSettings()
        {
            LoadSettings();
        }

        private void mnuLoadSet1_Click(object sender, System.EventArgs e)
        {
            txtLastFileName.Text= OpenDialog( txtLastFileName.Text );
        }

        private void mnuSaveSet1_Click(object sender, System.EventArgs e)
        {
            txtLastFileName.Text= SaveAsDialog( txtLastFileName.Text );
        }

        /// <summary>
        /// Builds a CHostForm with the default file name. When bContextMenu is true, it also
        /// attaches a right-click menu with Load (Ctrl+Shift+L) and Save (Ctrl+Shift+S) items bound
        /// to the new instance. The hidden text box added to the form keeps the last file name used
        /// by those dialogs; it starts empty, so the first dialog opens with no initial folder.
        /// </summary>
        public static CHostForm Init( Form frmIn, bool bContextMenu )
        {
            CHostForm frmSet= new CHostForm( frmIn );

            if( bContextMenu )
            {
                ContextMenu mnuMain = new ContextMenu();
                MenuItem mnuLoadSet1_ = new MenuItem();
                MenuItem mnuSaveSet1_ = new MenuItem();
                TextBox txtLastFileName = new TextBox();

                txtLastFileName.Location = new System.Drawing.Point(16, 112);
                txtLastFileName.Name = "_txtLastSet1_";
                txtLastFileName.Size = new System.Drawing.Size(128, 20);
                txtLastFileName.TabIndex = 3;
                txtLastFileName.Text = "";
                txtLastFileName.Visible= false;

                // 
                // mnuLoadSet1_
                // 
                mnuLoadSet1_.Index = 0;
                mnuLoadSet1_.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftL;
                mnuLoadSet1_.Text = "Load Settings...";
                mnuLoadSet1_.Click += new System.EventHandler(frmSet.mnuLoadSet1_Click);
                // 
                // mnuSaveSet1_
                // 
                mnuSaveSet1_.Index = 1;
                mnuSaveSet1_.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftS;
                mnuSaveSet1_.Text = "Save Settings...";
                mnuSaveSet1_.Click += new System.EventHandler(frmSet.mnuSaveSet1_Click);

                mnuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                        mnuLoadSet1_,
                                                                        mnuSaveSet1_});

                frmIn.ContextMenu= mnuMain;
                frmIn.Controls.Add(txtLastFileName);
                frmSet.txtLastFileName= txtLastFileName;

            }

            return frmSet;
        }

        /// <summary>
        /// Registers the controls, points the tree at the requested file, loads it and copies the
        /// stored values into the controls. It returns true only when all of that completes;
        /// exceptions are written to the console and give false. The tree's previous file name is
        /// put back in finally, so loading from another file does not change where SaveSettings
        /// writes later.
        /// </summary>
        public bool LoadFrom( string sFileName )
        {
            bool bOk;
            bLoading= true;
            string orgFileName= "";

            try
            {
                // default to extention
                SetFormControls( _form );

                orgFileName= _tree.xmlFileName;
                // A name without an extension gets fileExt: "settings" becomes "settings.xml" with
                // the default extension, while "settings.cfg" is used as given.
                if( System.IO.Path.GetExtension( sFileName) == "" )
                    _tree.xmlFileName = System.IO.Path.ChangeExtension(sFileName, fileExt );
                else
                    _tree.xmlFileName= sFileName;
                bOk= _tree.Load();
                // A failed load returns before any control is touched; the finally block still
                // clears bLoading and restores the file name.
                if( ! bOk ) return false;

                Utilities.SetAllPropertiesFromBag( _tree, _form, _formName );
                Utilities.InitComboList( _form.Controls );
                return true;
            }
            catch(Exception ex)
            {
                Console.Write( ex.ToString() );
            }
            finally
            {
                bLoading= false;
                // orgFileName is still empty if SetFormControls threw, in which case the tree's
                // file name was never changed.
                if( orgFileName != "")
                    _tree.xmlFileName= orgFileName;
            }

            return false;
        }


        /// <summary>
        /// Shows an open dialog that starts in the folder of the given file. On cancel the given
        /// name comes back unchanged, so callers that test for "" skip the load only when that name
        /// was empty too.
        /// </summary>
        public static string GetOpenFileName( string sFileName )
        {
            using OpenFileDialog dlg = new OpenFileDialog();

            dlg.Title= "Open Settings ...";
            // the folder of the file given, which is a full path once a file was loaded or saved
            dlg.InitialDirectory= sFileName.Length == 0 ? "" : System.IO.Path.GetDirectoryName( sFileName );
            // The first filter shows only files with fileExt; the second shows all files.
            dlg.Filter= "Configuration Files (*." + fileExt + ")|*." + fileExt + "|All Files (*.*)|*.*" ;
            dlg.FilterIndex= 1;


            if( dlg.ShowDialog() == DialogResult.OK )
            {
                return dlg.FileName;
            }

            return sFileName;
        }


        /// <summary>
        /// Returns the new name only when a file was chosen and loaded, and otherwise the previous
        /// name, which the menu handler writes back into the hidden text box. Cancelling with a
        /// non-empty previous name reloads that previous file.
        /// </summary>
        public string OpenDialog( string sFileName )
        {
            string fileName= GetOpenFileName( sFileName );
            if( fileName != "" && LoadFrom( fileName ) ) return fileName;
            return sFileName;
        }


        /// <summary>
        /// Loads from the file named when the tree was set up; LoadFrom leaves that name in place
        /// afterwards.
        /// </summary>
        public void LoadSettings()
        {

            LoadFrom( _tree.xmlFileName );
        }


        /// <summary>
        /// Registers the controls, points the tree at the target file, reloads the tree from it,
        /// writes the current control values into the tree and saves. The earlier file name is
        /// restored afterwards, as in LoadFrom. It returns false while a load is running or when
        /// anything throws.
        /// </summary>
        public bool SaveAs( string sFileName )
        {
            bool bOk;

            if( bLoading ) return false;
            string orgFileName= "";

            try
            {
                // default to .xml extention
                SetFormControls( _form );

                orgFileName= _tree.xmlFileName;
                if( System.IO.Path.GetExtension( sFileName) == "" )
                    _tree.xmlFileName = System.IO.Path.ChangeExtension(sFileName, fileExt );
                else
                    _tree.xmlFileName= sFileName;

                // The result of Load is ignored, so the save goes on whether or not the file could
                // be read; the controls' values are written into the tree only after it.
                _tree.Dirty= true;
                _tree.Load();

                Utilities.SaveAllPropertiesInBag( _tree, _form, _formName );
                bOk= _tree.Save();

                return bOk;
            }
            catch(Exception ex)
            {
                Console.Write( ex.ToString() );
            }
            finally
            {
                if( orgFileName != "")
                    _tree.xmlFileName= orgFileName;
            }

            return false;
        }

        /// <summary>
        /// Unlike GetOpenFileName, a cancelled dialog returns "", which both this class's
        /// SaveAsDialog and CiFormSettingsCtrl.SaveAsDialog take to mean no save.
        /// </summary>
        public static string GetSaveAsFileName( string sFileName )
        {
            using SaveFileDialog dlg = new SaveFileDialog();

            dlg.Title= "Save Settings As ...";
            // the folder of the file given, which is a full path once a file was loaded or saved
            dlg.InitialDirectory= sFileName.Length == 0 ? "" : System.IO.Path.GetDirectoryName( sFileName );
            dlg.Filter= "Configuration Files (*." + fileExt + ")|*." + fileExt ;
            dlg.FilterIndex= 1;

            if( dlg.ShowDialog() == DialogResult.OK )
            {
                return dlg.FileName;
            }

            return "";
        }

        /// <summary>
        /// Returns the chosen name only if the save succeeded, and otherwise the previous name, so
        /// the hidden text box keeps the last file actually written.
        /// </summary>
        public string SaveAsDialog( string sFileName )
        {
            string fileName= GetSaveAsFileName( sFileName);
            if( fileName != "" && SaveAs( fileName ) ) return fileName;
            return sFileName;
        }

        /// <summary>
        /// Saves to the tree's current file; like SaveAs, this does nothing while a load is
        /// running.
        /// </summary>
        public void SaveSettings()
        {
            SaveAs( _tree.xmlFileName );
        }
    }
}
