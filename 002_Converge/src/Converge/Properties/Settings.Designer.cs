using System.Windows.Forms;

namespace Converge.Properties
{
    [System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed class Settings :
        global::System.Configuration.ApplicationSettingsBase
    {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.nfse-portal.example/WebServicePortal/ConsultaSituacaoLicenciame" +
            "nto.asmx")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string Converge_ServicoLicenciamento_ConsultaSituacaoLicenciamento
        {
            get
            {
                return ((string)(this["Converge_ServicoLicenciamento_ConsultaSituacaoLicenciamento"]));
            }
        }
    }
}
