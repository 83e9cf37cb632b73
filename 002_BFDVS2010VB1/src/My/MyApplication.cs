/*
 * Starts the Windows Forms program: Main runs the one MyApplication that MyProject creates
 * statically, the base class calls OnCreateMainForm to get Form1, and MySettingsProperty hands out
 * MySettings.Default.
 */
namespace BFD_VS2010_VB_1.My {
    // What VB generates beside the form: the application that starts Form1 and saves the settings on exit.
    internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase {
        public MyApplication() : base(global::Microsoft.VisualBasic.ApplicationServices.AuthenticationMode.Windows) {
            // Each start runs as a separate process; a second launch is not handed to the first.
            this.IsSingleInstance = false;
            this.EnableVisualStyles = true;
            this.SaveMySettingsOnExit = true;
            // With AfterMainFormCloses the program ends when Form1 closes, even if other forms are
            // still open.
            this.ShutdownStyle = global::Microsoft.VisualBasic.ApplicationServices.ShutdownMode.AfterMainFormCloses;
        }

        protected override void OnCreateMainForm() {
            this.MainForm = new global::BFD_VS2010_VB_1.Form1();
        }

        [global::System.STAThread()]
        internal static void Main(string[] args) {
            MyProject.Application.Run(args);
        }
    }

    internal static class MyProject {
        private static readonly MyApplication m_application = new MyApplication();

        internal static MyApplication Application {
            get { return m_application; }
        }
    }

    internal static class MySettingsProperty {
        internal static MySettings Settings {
            get { return MySettings.Default; }
        }
    }
}
