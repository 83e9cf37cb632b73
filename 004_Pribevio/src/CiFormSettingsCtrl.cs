/*
 * A hidden control placed on a form that saves the form's control values when the form closes and
 * restores them when it loads, through a CHostForm bound to the parent form. Placing it on a
 * direct Form subclass hooks Load and Closing. The first Save, Load or dialog call then creates
 * the CHostForm and, optionally, the context menu. A static list of instances lets SaveAs and
 * LoadFrom apply one file to every open form that shares it. The static ControlToXml and
 * ControlFromXml move one control's settings to and from a string, compressed when asked.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using Pribevio.Compression;
using Pribevio.AppSettings;

namespace Pribevio
{
	/// <summary>
	/// Summary description for CiFormSettingsCtrl.
	/// </summary>
	public class CiFormSettingsCtrl : System.Windows.Forms.Control
	{
		private System.ComponentModel.Container components= null;
        /// <summary>
        /// Created by Init on first use; null until then.
        /// </summary>
        internal Pribevio.AppSettings.CHostForm _hostForm;
        /// <summary>
        /// Set once Init succeeds; from then on Init returns at once.
        /// </summary>
        bool     m_Initialized= false;

        bool     m_ContextMenu= true;
        /// <summary>
        /// Copied to the tree's compress flag before each save or load.
        /// </summary>
        bool     m_Compress= true;
        /// <summary>
        /// Last file this instance loaded from or saved to through LoadFrom or SaveAs; the dialogs
        /// start there and fall back to the tree's file name while this is empty.
        /// </summary>
        string   m_FileName= "";

        /// <summary>
        /// When true, this instance takes part in SaveAs and LoadFrom calls made through any other
        /// instance, not only those for a form with the same Name.
        /// </summary>
        bool    m_Shared= true;


        /// <summary>
        /// Set only when the parent is a direct Form subclass; Init does nothing while this is
        /// null.
        /// </summary>
        private Form m_form;

        private TextBox txtLastFileName;
        /// <summary>
        /// Instances added as their forms load, at most one per form Name. It is static, so every
        /// form in the process shares it.
        /// </summary>
        private static ArrayList m_allForms = new ArrayList();

		public CiFormSettingsCtrl()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        /// <summary>
        /// The control stays invisible and 10 by 10; ParentChanged is what ties it to its form.
        /// </summary>
        private void InitializeComponent()
        {
            this.BackColor = System.Drawing.SystemColors.HotTrack;
            this.Size = new System.Drawing.Size(10, 10);
            this.Visible = false;
            this.ParentChanged += new EventHandler(this.CiFormSettingsCtrl_ParentChanged);
        }

        /// <summary>
        /// Any exception is swallowed and leaves m_Initialized false, so the next Save, Load or
        /// dialog call tries again.
        /// </summary>
        private void Init()
        {
            if( m_Initialized || m_form == null ) return;

            try
            {
                // Passing false stops CHostForm.Init from adding its own menu. AddContextMenu adds
                // one bound to this control instead, and its dialogs act on every instance that
                // shares the file.
                _hostForm= CHostForm.Init( (Form)Parent, false);
                if( m_ContextMenu )
                {
                    AddContextMenu( (Form)Parent );
                }
                m_Initialized= true;
            }
            catch
            {
            }
        }



        private void LoadSettings()
        {
             _hostForm.LoadSettings();
        }

        private void SaveSettings()
        {
            _hostForm.SaveSettings();
        }


        public bool RightButtonMenu
        {
            get
            {
                return m_ContextMenu;
            }
            set
            {
                m_ContextMenu= value;
            }
        }
        public bool SharedFile
        {
            get
            {
                return m_Shared;
            }
            set
            {
                m_Shared= value;
            }
        }


        /// <summary>
        /// Reads and writes the static CHostForm.fileExt, so setting it on one instance changes it
        /// for every form.
        /// </summary>
        public string fileExt
        {
            get
            {
                return CHostForm.fileExt;
            }
            set
            {
                CHostForm.fileExt= value;
            }
        }

        /// <summary>
        /// Reads and writes the static CHostForm.filePath, which every form shares.
        /// </summary>
        public string filePath
        {
            get
            {
                return CHostForm.filePath;
            }
            set
            {
                CHostForm.filePath= value;
            }
        }

        public bool Compress
        {
            get
            {
                return m_Compress;
            }
            set
            {
                m_Compress= value;
            }
        }

        

		/// <summary>
		/// Dump all controls to file specified by _fileExt and _filePath variables
		/// </summary>
		public void Save()
		{
			Init( );

             if( ! m_Initialized) return;
 
            // The flag is set on the tree on each call, so a change to Compress takes effect on
            // the next save.
            _hostForm._tree.compress= m_Compress;
			_hostForm.SaveSettings();
		}

		/// <summary>
		/// Read all controls content from file specified by _fileExt and _filePath variables
		/// </summary>
		public void Load()
		{
			Init( );

            if( ! m_Initialized) return;
 
            _hostForm._tree.compress= m_Compress;
			_hostForm.LoadSettings();
		}

        public void SaveAsDialog()
        {
            Init();
            if( ! m_Initialized) return;
 
            // Starts the dialog in the folder of the last file used, or else the default file; a
            // cancelled dialog saves nothing.
            string fileName= m_FileName;
            if( fileName == "" ) fileName= _hostForm._tree.xmlFileName;

            string fileNameNew= CHostForm.GetSaveAsFileName( fileName );
            if( fileNameNew != "" )
            {
                SaveAs( fileNameNew );
            }
        }


        public void SaveAs( string sName )
        {
            Init();
            if( ! m_Initialized) return;
 
            if( sName != "")
            {
                // Saves, to the same file, every listed instance whose form has this form's Name
                // or that is marked shared, each with this instance's compress setting. An
                // instance records the name only if its own save succeeded, and this instance is
                // included only if it is in m_allForms.
                foreach( CiFormSettingsCtrl ctl in m_allForms )
                {
                    if( ctl.m_form.Name == m_form.Name || ctl.m_Shared ) 
                    {
                        ctl._hostForm._tree.compress= m_Compress;
                        if( ctl._hostForm.SaveAs( sName ) )
                        {
                            ctl.m_FileName= sName;
                        }
                    }
                }
            }
        }


        public void LoadDialog()
        {
            Init();
            if( ! m_Initialized) return;

            string fileName= m_FileName;
            if( fileName == "" ) fileName= _hostForm._tree.xmlFileName;

            // GetOpenFileName returns the previous name on cancel, so a cancelled dialog reloads
            // that file whenever the name is not empty.
            string fileNameNew= CHostForm.GetOpenFileName( fileName );

            if( fileNameNew != "" )
            {
                LoadFrom( fileNameNew );
            }
        }

        public void LoadFrom( string sName )
        {
            Init();

            if( ! m_Initialized) return;

            if( sName != "" )
            {
                // A missing file, or one the raw reader rejects, throws before any form is
                // touched.
                if( System.IO.File.Exists( sName ) == false )
                {
                    throw new Exception( "File does nor exists: " + sName );
                }

                Pribevio.AppSettings.CTree tree = new Pribevio.AppSettings.CTree();
                if( tree.GetXmlReaderRaw( sName ) == null ) 
                {
                    throw new Exception( "File contains invalid data: " + sName );
                }


                // Applies the file to the same set of instances that SaveAs writes.
                foreach( CiFormSettingsCtrl ctl in m_allForms )
                {
                    if( ctl.m_form.Name == m_form.Name || ctl.m_Shared ) 
                    {
                        if( ctl._hostForm.LoadFrom( sName ) )
                        {
                            ctl.m_FileName= sName;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// True when the rectangle overlaps the working area of at least one screen, even by a
        /// single pixel.
        /// </summary>
        private bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            foreach( Screen screen in Screen.AllScreens ) 
            {
                if (screen.WorkingArea.IntersectsWith(rect)) 
                {
                    return true;
                }
            }
            return false;
        }

        private void Form_Load(object sender, System.EventArgs e)
        {
            // Restores this form's settings before the instance is listed.
            Load();

            // Lists this instance unless one for a form with the same Name is already there; an
            // unlisted second copy takes no part in SaveAs and LoadFrom.
            bool bFound= false;
            foreach( CiFormSettingsCtrl ctl in m_allForms )
            {
                if( ctl.m_form.Name == m_form.Name ) 
                {
                    bFound= true;
                    break;
                }
            }

            if( ! bFound )
            {
                m_allForms.Add( this );
            }


            // Only a normal window is checked. If the restored bounds miss every screen, the form
            // is centred on the primary working area; for example, a form 800 wide on an area 1920
            // wide gets Left 560.
            if( m_form.WindowState == FormWindowState.Normal )
            {
                Rectangle rect;
            
                rect= new Rectangle(m_form.Left, m_form.Top, m_form.Width, m_form.Height);

                if( ! IsVisibleOnAnyScreen( rect ) )
                {
                    m_form.Left= (Screen.PrimaryScreen.WorkingArea.Width - m_form.Width)/2;
                    m_form.Top= (Screen.PrimaryScreen.WorkingArea.Height - m_form.Height)/2;
                }
            }

        }

        private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves first; then, once a listed instance with this form's Name is found, this
            // instance is removed from the list.
            Save();
            foreach( CiFormSettingsCtrl ctl in m_allForms )
            {
                if( ctl.m_form.Name == m_form.Name ) 
                {
                    m_allForms.Remove( this );
                    break;
                }
            }
       }

        private void CiFormSettingsCtrl_ParentChanged(object sender, System.EventArgs e)
        {
            // Only direct subclasses of Form are accepted; deeper subclasses never hook Load or
            // Closing, and neither does a removal, which leaves no parent.
            if( Parent == null ) return;
            Type baseType= Parent.GetType().BaseType;
            if( baseType != typeof(Form) ) return;

            m_form= (Form)Parent;

            m_form.Closing += new System.ComponentModel.CancelEventHandler( Form_Closing );
            m_form.Load += new System.EventHandler( Form_Load );
        }



        private void mnuLoadSet1_Click(object sender, System.EventArgs e)
        {
            LoadDialog();
        }

        private void mnuSaveSet1_Click(object sender, System.EventArgs e)
        {
            SaveAsDialog();
        }

        /// <summary>
        /// Same menu as CHostForm.Init.
        /// </summary>
        public void AddContextMenu(Form frmIn)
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
            mnuLoadSet1_.Click += new System.EventHandler(this.mnuLoadSet1_Click);
            // 
            // mnuSaveSet1_
            // 
            mnuSaveSet1_.Index = 1;
            mnuSaveSet1_.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftS;
            mnuSaveSet1_.Text = "Save Settings...";
            mnuSaveSet1_.Click += new System.EventHandler(this.mnuSaveSet1_Click);

            mnuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                    mnuLoadSet1_,
                                                                    mnuSaveSet1_});

            // Replaces any context menu the form already had; the hidden text box is added to the
            // form's controls and kept in txtLastFileName.
            frmIn.ContextMenu= mnuMain;
            frmIn.Controls.Add(txtLastFileName);
            this.txtLastFileName= txtLastFileName;

        }

        /// <summary>
        /// Temporarily moves ctl into a scratch form named "Root" so it is stored under that
        /// section; a Form-derived ctl is used directly. The parent is restored in finally, a
        /// control that had none is left without one, and the scratch form is disposed. If
        /// compression fails, the result is "", not the plain XML.
        /// </summary>
        public static string ControlToXml( System.Windows.Forms.Control ctl, bool bCompress )
        {
            System.Windows.Forms.Control oldParent= ctl.Parent;
            Form scratch= new Form();
            try
            {
                Form frmIn= scratch;
                frmIn.Name = "Root";

                Type componentType= ctl.GetType();

                // all container classes
                if( typeof(System.Windows.Forms.Form).IsAssignableFrom( componentType ) )
                {
                    frmIn= (Form)ctl;
                }
                else
                {
                    // Adding ctl to the scratch form takes it out of its current parent; finally
                    // puts it back.
                    frmIn.Controls.Add( ctl );
                }

                CHostForm frmset= new CHostForm( frmIn );
                // Registers the controls under the host form's Name ("Root" for the scratch form),
                // then copies their current values into the tree before it is written out.
                frmset.SetControls( frmIn.Controls );

                Pribevio.AppSettings.Utilities.SaveAllPropertiesInBag( frmset.Tree, frmIn, frmIn.Name );
                
                string result= Pribevio.AppSettings.CXmlIO.HostFormToXmlString(frmset);
                if( bCompress )
                {
                    string tmpStr;
                    // Compression here always uses Deflate; ControlFromXml tries GZip first and
                    // then Deflate.
                    bool bOk= StringCompression.CompressString(result, out tmpStr, CompressionAlgorithm.Deflate);

                    result= "";
                    if( bOk )
                        result= tmpStr;
                }

                return result;
            }
            finally
            {
                if( oldParent != null )
                {
                    ctl.Parent= oldParent;
                }
                scratch.Controls.Remove( ctl );
                scratch.Dispose();

            }
        }

        public static bool ControlFromXml( System.Windows.Forms.Control ctl, string from )
        {
            System.Windows.Forms.Control oldParent= ctl.Parent;
            Form scratch= new Form();
            try
            {
                Form frmIn= scratch;
                frmIn.Name = "Root";

                Type componentType= ctl.GetType();

                // all container classes
                if( typeof(System.Windows.Forms.Form).IsAssignableFrom( componentType ) )
                {
                    frmIn= (Form)ctl;
                }
                else
                {
                    frmIn.Controls.Add( ctl );
                }

                CHostForm frmset= new CHostForm( frmIn );
                frmset.SetControls( frmIn.Controls );

                // Copies the controls' current values into the tree before the string is read over
                // it.
                Pribevio.AppSettings.Utilities.SaveAllPropertiesInBag( frmset.Tree, frmIn, frmIn.Name );
               
                string result= from;
                bool bOk= true;

                // The string is first read as plain XML; if that fails, it is decompressed and
                // read again. Example: Deflate output from ControlToXml is Base64 text, not XML,
                // so the first read gives false and the second pass loads it.
                bOk= Pribevio.AppSettings.CXmlIO.HostFormFromXmlString(frmset, result);
                if( ! bOk )
                {
                    string tmpStr;

                    bOk= StringCompression.DecompressString(result, out tmpStr);
                    if( bOk )
                    {
                        bOk= Pribevio.AppSettings.CXmlIO.HostFormFromXmlString(frmset, tmpStr);
                    }
                }

                // if string is success fully processed, then deserialize data into related controls
                if( bOk )
                {
                    // The tree's values are pushed into the controls only after a successful read,
                    // so a string that fails both ways leaves the controls unchanged.
                    Pribevio.AppSettings.Utilities.SetAllPropertiesFromBag( frmset.Tree, frmIn, frmIn.Name );
                }

                return bOk;
            }
            finally
            {
                if( oldParent != null )
                {
                    ctl.Parent= oldParent;
                }
                scratch.Controls.Remove( ctl );
                scratch.Dispose();

            }
        }
	}
}
