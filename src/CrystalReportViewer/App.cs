/*
 * Declares the App settings class and gives it one shared instance through Default, wrapped by
 * ApplicationSettingsBase.Synchronized so that access from several threads is synchronized.
 */
namespace CrystalReportViewer
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class App : global::System.Configuration.ApplicationSettingsBase
    {

        /// <summary>
        /// Created once, when the class is first used.
        /// </summary>
        private static App defaultInstance = ((App)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new App())));

        public static App Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
