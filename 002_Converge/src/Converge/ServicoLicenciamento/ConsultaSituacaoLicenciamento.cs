namespace Converge.ServicoLicenciamento {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ConsultaSituacaoLicenciamentoSoap", Namespace="http://SyraLor.com.br/PortalNfeComercial")]
    public class ConsultaSituacaoLicenciamento : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ConsultarUrlOperationCompleted;
        
        private System.Threading.SendOrPostCallback BuscarSituacaoContratoGestorOperationCompleted;
        
        private System.Threading.SendOrPostCallback BuscarSituacaoContratoGestorContadorOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConsultarSituacaoLicenciamentoOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConsultarSituacaoLicenciamentoNovoOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConsultarSituacaoLicenciamentoNovoQuantidadeOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConsultaSituacaoContagemOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConsultarSituacaoLicenciamentoTipoOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConsultarSituacaoLicenciamentoTipoNovoOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConsultarSituacaoLicenciamentoTipoNovoQuantidadeOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConsultaProdutosOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConsultaContratoFreeOperationCompleted;
        
        private System.Threading.SendOrPostCallback CancelarContratoFreeOperationCompleted;
        
        private System.Threading.SendOrPostCallback ConsultarSituacaoParcelaMesAtualOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public ConsultaSituacaoLicenciamento() {
            this.Url = global::Converge.Properties.Settings.Default.Converge_ServicoLicenciamento_ConsultaSituacaoLicenciamento;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event ConsultarUrlCompletedEventHandler ConsultarUrlCompleted;
        
        public event BuscarSituacaoContratoGestorCompletedEventHandler BuscarSituacaoContratoGestorCompleted;
        
        public event BuscarSituacaoContratoGestorContadorCompletedEventHandler BuscarSituacaoContratoGestorContadorCompleted;
        
        public event ConsultarSituacaoLicenciamentoCompletedEventHandler ConsultarSituacaoLicenciamentoCompleted;
        
        public event ConsultarSituacaoLicenciamentoNovoCompletedEventHandler ConsultarSituacaoLicenciamentoNovoCompleted;
        
        public event ConsultarSituacaoLicenciamentoNovoQuantidadeCompletedEventHandler ConsultarSituacaoLicenciamentoNovoQuantidadeCompleted;
        
        public event ConsultaSituacaoContagemCompletedEventHandler ConsultaSituacaoContagemCompleted;
        
        public event ConsultarSituacaoLicenciamentoTipoCompletedEventHandler ConsultarSituacaoLicenciamentoTipoCompleted;
        
        public event ConsultarSituacaoLicenciamentoTipoNovoCompletedEventHandler ConsultarSituacaoLicenciamentoTipoNovoCompleted;
        
        public event ConsultarSituacaoLicenciamentoTipoNovoQuantidadeCompletedEventHandler ConsultarSituacaoLicenciamentoTipoNovoQuantidadeCompleted;
        
        public event ConsultaProdutosCompletedEventHandler ConsultaProdutosCompleted;
        
        public event ConsultaContratoFreeCompletedEventHandler ConsultaContratoFreeCompleted;
        
        public event CancelarContratoFreeCompletedEventHandler CancelarContratoFreeCompleted;
        
        public event ConsultarSituacaoParcelaMesAtualCompletedEventHandler ConsultarSituacaoParcelaMesAtualCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultarUrl", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarUrl(string CPFCNPJ, string cidade) {
            object[] results = this.Invoke("ConsultarUrl", new object[] {
                        CPFCNPJ,
                        cidade});
            return ((string)(results[0]));
        }
        
        public void ConsultarUrlAsync(string CPFCNPJ, string cidade) {
            this.ConsultarUrlAsync(CPFCNPJ, cidade, null);
        }
        
        public void ConsultarUrlAsync(string CPFCNPJ, string cidade, object userState) {
            if ((this.ConsultarUrlOperationCompleted == null)) {
                this.ConsultarUrlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultarUrlOperationCompleted);
            }
            this.InvokeAsync("ConsultarUrl", new object[] {
                        CPFCNPJ,
                        cidade}, this.ConsultarUrlOperationCompleted, userState);
        }
        
        private void OnConsultarUrlOperationCompleted(object arg) {
            if ((this.ConsultarUrlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultarUrlCompleted(this, new ConsultarUrlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/BuscarSituacaoContratoGestor", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int BuscarSituacaoContratoGestor(string CPFCNPJ, string cidade, int codigoContrato) {
            object[] results = this.Invoke("BuscarSituacaoContratoGestor", new object[] {
                        CPFCNPJ,
                        cidade,
                        codigoContrato});
            return ((int)(results[0]));
        }
        
        public void BuscarSituacaoContratoGestorAsync(string CPFCNPJ, string cidade, int codigoContrato) {
            this.BuscarSituacaoContratoGestorAsync(CPFCNPJ, cidade, codigoContrato, null);
        }
        
        public void BuscarSituacaoContratoGestorAsync(string CPFCNPJ, string cidade, int codigoContrato, object userState) {
            if ((this.BuscarSituacaoContratoGestorOperationCompleted == null)) {
                this.BuscarSituacaoContratoGestorOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBuscarSituacaoContratoGestorOperationCompleted);
            }
            this.InvokeAsync("BuscarSituacaoContratoGestor", new object[] {
                        CPFCNPJ,
                        cidade,
                        codigoContrato}, this.BuscarSituacaoContratoGestorOperationCompleted, userState);
        }
        
        private void OnBuscarSituacaoContratoGestorOperationCompleted(object arg) {
            if ((this.BuscarSituacaoContratoGestorCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.BuscarSituacaoContratoGestorCompleted(this, new BuscarSituacaoContratoGestorCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/BuscarSituacaoContratoGestorContador", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public EmpresaVinculadaGestorContador[] BuscarSituacaoContratoGestorContador(string CPFCNPJ, string cidade, bool responsavelContrato) {
            object[] results = this.Invoke("BuscarSituacaoContratoGestorContador", new object[] {
                        CPFCNPJ,
                        cidade,
                        responsavelContrato});
            return ((EmpresaVinculadaGestorContador[])(results[0]));
        }
        
        public void BuscarSituacaoContratoGestorContadorAsync(string CPFCNPJ, string cidade, bool responsavelContrato) {
            this.BuscarSituacaoContratoGestorContadorAsync(CPFCNPJ, cidade, responsavelContrato, null);
        }
        
        public void BuscarSituacaoContratoGestorContadorAsync(string CPFCNPJ, string cidade, bool responsavelContrato, object userState) {
            if ((this.BuscarSituacaoContratoGestorContadorOperationCompleted == null)) {
                this.BuscarSituacaoContratoGestorContadorOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBuscarSituacaoContratoGestorContadorOperationCompleted);
            }
            this.InvokeAsync("BuscarSituacaoContratoGestorContador", new object[] {
                        CPFCNPJ,
                        cidade,
                        responsavelContrato}, this.BuscarSituacaoContratoGestorContadorOperationCompleted, userState);
        }
        
        private void OnBuscarSituacaoContratoGestorContadorOperationCompleted(object arg) {
            if ((this.BuscarSituacaoContratoGestorContadorCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.BuscarSituacaoContratoGestorContadorCompleted(this, new BuscarSituacaoContratoGestorContadorCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultarSituacaoLicenciamento", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ConsultarSituacaoLicenciamentoRetorno ConsultarSituacaoLicenciamento(string CPFCNPJ, string cidade) {
            object[] results = this.Invoke("ConsultarSituacaoLicenciamento", new object[] {
                        CPFCNPJ,
                        cidade});
            return ((ConsultarSituacaoLicenciamentoRetorno)(results[0]));
        }
        
        public void ConsultarSituacaoLicenciamentoAsync(string CPFCNPJ, string cidade) {
            this.ConsultarSituacaoLicenciamentoAsync(CPFCNPJ, cidade, null);
        }
        
        public void ConsultarSituacaoLicenciamentoAsync(string CPFCNPJ, string cidade, object userState) {
            if ((this.ConsultarSituacaoLicenciamentoOperationCompleted == null)) {
                this.ConsultarSituacaoLicenciamentoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultarSituacaoLicenciamentoOperationCompleted);
            }
            this.InvokeAsync("ConsultarSituacaoLicenciamento", new object[] {
                        CPFCNPJ,
                        cidade}, this.ConsultarSituacaoLicenciamentoOperationCompleted, userState);
        }
        
        private void OnConsultarSituacaoLicenciamentoOperationCompleted(object arg) {
            if ((this.ConsultarSituacaoLicenciamentoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultarSituacaoLicenciamentoCompleted(this, new ConsultarSituacaoLicenciamentoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultarSituacaoLicenciamentoNovo", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ConsultarSituacaoLicenciamentoRetorno ConsultarSituacaoLicenciamentoNovo(string CAE, string CPFCNPJ, string cidade, int MesReferencia, int AnoReferencia) {
            object[] results = this.Invoke("ConsultarSituacaoLicenciamentoNovo", new object[] {
                        CAE,
                        CPFCNPJ,
                        cidade,
                        MesReferencia,
                        AnoReferencia});
            return ((ConsultarSituacaoLicenciamentoRetorno)(results[0]));
        }
        
        public void ConsultarSituacaoLicenciamentoNovoAsync(string CAE, string CPFCNPJ, string cidade, int MesReferencia, int AnoReferencia) {
            this.ConsultarSituacaoLicenciamentoNovoAsync(CAE, CPFCNPJ, cidade, MesReferencia, AnoReferencia, null);
        }
        
        public void ConsultarSituacaoLicenciamentoNovoAsync(string CAE, string CPFCNPJ, string cidade, int MesReferencia, int AnoReferencia, object userState) {
            if ((this.ConsultarSituacaoLicenciamentoNovoOperationCompleted == null)) {
                this.ConsultarSituacaoLicenciamentoNovoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultarSituacaoLicenciamentoNovoOperationCompleted);
            }
            this.InvokeAsync("ConsultarSituacaoLicenciamentoNovo", new object[] {
                        CAE,
                        CPFCNPJ,
                        cidade,
                        MesReferencia,
                        AnoReferencia}, this.ConsultarSituacaoLicenciamentoNovoOperationCompleted, userState);
        }
        
        private void OnConsultarSituacaoLicenciamentoNovoOperationCompleted(object arg) {
            if ((this.ConsultarSituacaoLicenciamentoNovoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultarSituacaoLicenciamentoNovoCompleted(this, new ConsultarSituacaoLicenciamentoNovoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultarSituacaoLicenciamentoNovoQuantidade", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ConsultarSituacaoLicenciamentoRetorno ConsultarSituacaoLicenciamentoNovoQuantidade(string CAE, string CPFCNPJ, string cidade, int MesReferencia, int AnoReferencia) {
            object[] results = this.Invoke("ConsultarSituacaoLicenciamentoNovoQuantidade", new object[] {
                        CAE,
                        CPFCNPJ,
                        cidade,
                        MesReferencia,
                        AnoReferencia});
            return ((ConsultarSituacaoLicenciamentoRetorno)(results[0]));
        }
        
        public void ConsultarSituacaoLicenciamentoNovoQuantidadeAsync(string CAE, string CPFCNPJ, string cidade, int MesReferencia, int AnoReferencia) {
            this.ConsultarSituacaoLicenciamentoNovoQuantidadeAsync(CAE, CPFCNPJ, cidade, MesReferencia, AnoReferencia, null);
        }
        
        public void ConsultarSituacaoLicenciamentoNovoQuantidadeAsync(string CAE, string CPFCNPJ, string cidade, int MesReferencia, int AnoReferencia, object userState) {
            if ((this.ConsultarSituacaoLicenciamentoNovoQuantidadeOperationCompleted == null)) {
                this.ConsultarSituacaoLicenciamentoNovoQuantidadeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultarSituacaoLicenciamentoNovoQuantidadeOperationCompleted);
            }
            this.InvokeAsync("ConsultarSituacaoLicenciamentoNovoQuantidade", new object[] {
                        CAE,
                        CPFCNPJ,
                        cidade,
                        MesReferencia,
                        AnoReferencia}, this.ConsultarSituacaoLicenciamentoNovoQuantidadeOperationCompleted, userState);
        }
        
        private void OnConsultarSituacaoLicenciamentoNovoQuantidadeOperationCompleted(object arg) {
            if ((this.ConsultarSituacaoLicenciamentoNovoQuantidadeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultarSituacaoLicenciamentoNovoQuantidadeCompleted(this, new ConsultarSituacaoLicenciamentoNovoQuantidadeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultaSituacaoContagem", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ConsultaSituacaoContagem(string CPFCNPJ, string cidade) {
            object[] results = this.Invoke("ConsultaSituacaoContagem", new object[] {
                        CPFCNPJ,
                        cidade});
            return ((int)(results[0]));
        }
        
        public void ConsultaSituacaoContagemAsync(string CPFCNPJ, string cidade) {
            this.ConsultaSituacaoContagemAsync(CPFCNPJ, cidade, null);
        }
        
        public void ConsultaSituacaoContagemAsync(string CPFCNPJ, string cidade, object userState) {
            if ((this.ConsultaSituacaoContagemOperationCompleted == null)) {
                this.ConsultaSituacaoContagemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultaSituacaoContagemOperationCompleted);
            }
            this.InvokeAsync("ConsultaSituacaoContagem", new object[] {
                        CPFCNPJ,
                        cidade}, this.ConsultaSituacaoContagemOperationCompleted, userState);
        }
        
        private void OnConsultaSituacaoContagemOperationCompleted(object arg) {
            if ((this.ConsultaSituacaoContagemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultaSituacaoContagemCompleted(this, new ConsultaSituacaoContagemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultarSituacaoLicenciamentoTipo", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ConsultarSituacaoLicenciamentoRetorno ConsultarSituacaoLicenciamentoTipo(string CPFCNPJ, int Tipo, string cidade) {
            object[] results = this.Invoke("ConsultarSituacaoLicenciamentoTipo", new object[] {
                        CPFCNPJ,
                        Tipo,
                        cidade});
            return ((ConsultarSituacaoLicenciamentoRetorno)(results[0]));
        }
        
        public void ConsultarSituacaoLicenciamentoTipoAsync(string CPFCNPJ, int Tipo, string cidade) {
            this.ConsultarSituacaoLicenciamentoTipoAsync(CPFCNPJ, Tipo, cidade, null);
        }
        
        public void ConsultarSituacaoLicenciamentoTipoAsync(string CPFCNPJ, int Tipo, string cidade, object userState) {
            if ((this.ConsultarSituacaoLicenciamentoTipoOperationCompleted == null)) {
                this.ConsultarSituacaoLicenciamentoTipoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultarSituacaoLicenciamentoTipoOperationCompleted);
            }
            this.InvokeAsync("ConsultarSituacaoLicenciamentoTipo", new object[] {
                        CPFCNPJ,
                        Tipo,
                        cidade}, this.ConsultarSituacaoLicenciamentoTipoOperationCompleted, userState);
        }
        
        private void OnConsultarSituacaoLicenciamentoTipoOperationCompleted(object arg) {
            if ((this.ConsultarSituacaoLicenciamentoTipoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultarSituacaoLicenciamentoTipoCompleted(this, new ConsultarSituacaoLicenciamentoTipoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultarSituacaoLicenciamentoTipoNovo", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ConsultarSituacaoLicenciamentoRetorno ConsultarSituacaoLicenciamentoTipoNovo(string Cae, string CPFCNPJ, int Tipo, string cidade, int MesReferencia, int AnoReferencia) {
            object[] results = this.Invoke("ConsultarSituacaoLicenciamentoTipoNovo", new object[] {
                        Cae,
                        CPFCNPJ,
                        Tipo,
                        cidade,
                        MesReferencia,
                        AnoReferencia});
            return ((ConsultarSituacaoLicenciamentoRetorno)(results[0]));
        }
        
        public void ConsultarSituacaoLicenciamentoTipoNovoAsync(string Cae, string CPFCNPJ, int Tipo, string cidade, int MesReferencia, int AnoReferencia) {
            this.ConsultarSituacaoLicenciamentoTipoNovoAsync(Cae, CPFCNPJ, Tipo, cidade, MesReferencia, AnoReferencia, null);
        }
        
        public void ConsultarSituacaoLicenciamentoTipoNovoAsync(string Cae, string CPFCNPJ, int Tipo, string cidade, int MesReferencia, int AnoReferencia, object userState) {
            if ((this.ConsultarSituacaoLicenciamentoTipoNovoOperationCompleted == null)) {
                this.ConsultarSituacaoLicenciamentoTipoNovoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultarSituacaoLicenciamentoTipoNovoOperationCompleted);
            }
            this.InvokeAsync("ConsultarSituacaoLicenciamentoTipoNovo", new object[] {
                        Cae,
                        CPFCNPJ,
                        Tipo,
                        cidade,
                        MesReferencia,
                        AnoReferencia}, this.ConsultarSituacaoLicenciamentoTipoNovoOperationCompleted, userState);
        }
        
        private void OnConsultarSituacaoLicenciamentoTipoNovoOperationCompleted(object arg) {
            if ((this.ConsultarSituacaoLicenciamentoTipoNovoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultarSituacaoLicenciamentoTipoNovoCompleted(this, new ConsultarSituacaoLicenciamentoTipoNovoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultarSituacaoLicenciamentoTipoNovoQuantidade", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ConsultarSituacaoLicenciamentoRetorno ConsultarSituacaoLicenciamentoTipoNovoQuantidade(string Cae, string CPFCNPJ, int Tipo, string cidade, int MesReferencia, int AnoReferencia, int Quantidade) {
            object[] results = this.Invoke("ConsultarSituacaoLicenciamentoTipoNovoQuantidade", new object[] {
                        Cae,
                        CPFCNPJ,
                        Tipo,
                        cidade,
                        MesReferencia,
                        AnoReferencia,
                        Quantidade});
            return ((ConsultarSituacaoLicenciamentoRetorno)(results[0]));
        }
        
        public void ConsultarSituacaoLicenciamentoTipoNovoQuantidadeAsync(string Cae, string CPFCNPJ, int Tipo, string cidade, int MesReferencia, int AnoReferencia, int Quantidade) {
            this.ConsultarSituacaoLicenciamentoTipoNovoQuantidadeAsync(Cae, CPFCNPJ, Tipo, cidade, MesReferencia, AnoReferencia, Quantidade, null);
        }
        
        public void ConsultarSituacaoLicenciamentoTipoNovoQuantidadeAsync(string Cae, string CPFCNPJ, int Tipo, string cidade, int MesReferencia, int AnoReferencia, int Quantidade, object userState) {
            if ((this.ConsultarSituacaoLicenciamentoTipoNovoQuantidadeOperationCompleted == null)) {
                this.ConsultarSituacaoLicenciamentoTipoNovoQuantidadeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultarSituacaoLicenciamentoTipoNovoQuantidadeOperationCompleted);
            }
            this.InvokeAsync("ConsultarSituacaoLicenciamentoTipoNovoQuantidade", new object[] {
                        Cae,
                        CPFCNPJ,
                        Tipo,
                        cidade,
                        MesReferencia,
                        AnoReferencia,
                        Quantidade}, this.ConsultarSituacaoLicenciamentoTipoNovoQuantidadeOperationCompleted, userState);
        }
        
        private void OnConsultarSituacaoLicenciamentoTipoNovoQuantidadeOperationCompleted(object arg) {
            if ((this.ConsultarSituacaoLicenciamentoTipoNovoQuantidadeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultarSituacaoLicenciamentoTipoNovoQuantidadeCompleted(this, new ConsultarSituacaoLicenciamentoTipoNovoQuantidadeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultaProdutos", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ConsultaProdutos(string cidade) {
            object[] results = this.Invoke("ConsultaProdutos", new object[] {
                        cidade});
            return ((int)(results[0]));
        }
        
        public void ConsultaProdutosAsync(string cidade) {
            this.ConsultaProdutosAsync(cidade, null);
        }
        
        public void ConsultaProdutosAsync(string cidade, object userState) {
            if ((this.ConsultaProdutosOperationCompleted == null)) {
                this.ConsultaProdutosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultaProdutosOperationCompleted);
            }
            this.InvokeAsync("ConsultaProdutos", new object[] {
                        cidade}, this.ConsultaProdutosOperationCompleted, userState);
        }
        
        private void OnConsultaProdutosOperationCompleted(object arg) {
            if ((this.ConsultaProdutosCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultaProdutosCompleted(this, new ConsultaProdutosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultaContratoFree", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultaContratoFree(string CPFCNPJ, string cidade) {
            object[] results = this.Invoke("ConsultaContratoFree", new object[] {
                        CPFCNPJ,
                        cidade});
            return ((string)(results[0]));
        }
        
        public void ConsultaContratoFreeAsync(string CPFCNPJ, string cidade) {
            this.ConsultaContratoFreeAsync(CPFCNPJ, cidade, null);
        }
        
        public void ConsultaContratoFreeAsync(string CPFCNPJ, string cidade, object userState) {
            if ((this.ConsultaContratoFreeOperationCompleted == null)) {
                this.ConsultaContratoFreeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultaContratoFreeOperationCompleted);
            }
            this.InvokeAsync("ConsultaContratoFree", new object[] {
                        CPFCNPJ,
                        cidade}, this.ConsultaContratoFreeOperationCompleted, userState);
        }
        
        private void OnConsultaContratoFreeOperationCompleted(object arg) {
            if ((this.ConsultaContratoFreeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultaContratoFreeCompleted(this, new ConsultaContratoFreeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/CancelarContratoFree", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CancelarContratoFree(string CPFCNPJ, string cidade) {
            this.Invoke("CancelarContratoFree", new object[] {
                        CPFCNPJ,
                        cidade});
        }
        
        public void CancelarContratoFreeAsync(string CPFCNPJ, string cidade) {
            this.CancelarContratoFreeAsync(CPFCNPJ, cidade, null);
        }
        
        public void CancelarContratoFreeAsync(string CPFCNPJ, string cidade, object userState) {
            if ((this.CancelarContratoFreeOperationCompleted == null)) {
                this.CancelarContratoFreeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCancelarContratoFreeOperationCompleted);
            }
            this.InvokeAsync("CancelarContratoFree", new object[] {
                        CPFCNPJ,
                        cidade}, this.CancelarContratoFreeOperationCompleted, userState);
        }
        
        private void OnCancelarContratoFreeOperationCompleted(object arg) {
            if ((this.CancelarContratoFreeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CancelarContratoFreeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://SyraLor.com.br/PortalNfeComercial/ConsultarSituacaoParcelaMesAtual", RequestNamespace="http://SyraLor.com.br/PortalNfeComercial", ResponseNamespace="http://SyraLor.com.br/PortalNfeComercial", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ConsultarSituacaoParcelaMesAtual(string CPFCNPJ) {
            object[] results = this.Invoke("ConsultarSituacaoParcelaMesAtual", new object[] {
                        CPFCNPJ});
            return ((string)(results[0]));
        }
        
        public void ConsultarSituacaoParcelaMesAtualAsync(string CPFCNPJ) {
            this.ConsultarSituacaoParcelaMesAtualAsync(CPFCNPJ, null);
        }
        
        public void ConsultarSituacaoParcelaMesAtualAsync(string CPFCNPJ, object userState) {
            if ((this.ConsultarSituacaoParcelaMesAtualOperationCompleted == null)) {
                this.ConsultarSituacaoParcelaMesAtualOperationCompleted = new System.Threading.SendOrPostCallback(this.OnConsultarSituacaoParcelaMesAtualOperationCompleted);
            }
            this.InvokeAsync("ConsultarSituacaoParcelaMesAtual", new object[] {
                        CPFCNPJ}, this.ConsultarSituacaoParcelaMesAtualOperationCompleted, userState);
        }
        
        private void OnConsultarSituacaoParcelaMesAtualOperationCompleted(object arg) {
            if ((this.ConsultarSituacaoParcelaMesAtualCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ConsultarSituacaoParcelaMesAtualCompleted(this, new ConsultarSituacaoParcelaMesAtualCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if ((url == null || url == string.Empty)) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if ((wsUri.Port >= 1024 && string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0)) {
                return true;
            }
            return false;
        }
    }
}
