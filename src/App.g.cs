#pragma warning disable CS1591

namespace PCLauncher {
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : global::System.Windows.Application {
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.10.0")]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [global::System.STAThreadAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.10.0")]
        public static void Main() {
            PCLauncher.App app = new PCLauncher.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

#pragma warning restore CS1591
