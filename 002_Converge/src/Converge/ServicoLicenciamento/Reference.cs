#pragma warning disable 1591

namespace Converge.ServicoLicenciamento
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://SyraLor.com.br/PortalNfeComercial")]
    public enum Situacao {
        
        /// <remarks/>
        Liberado,
        
        /// <remarks/>
        Bloqueado,
        
        /// <remarks/>
        NaoExiste,
        
        /// <remarks/>
        NaoAtivo,
        
        /// <remarks/>
        CPFCNPJInvalido,
        
        /// <remarks/>
        ContratoVencido,
        
        /// <remarks/>
        QuantidadeLimiteAtingido,
        
        /// <remarks/>
        Integracao,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultaProdutosCompletedEventHandler(object sender, ConsultaProdutosCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultarSituacaoLicenciamentoCompletedEventHandler(object sender, ConsultarSituacaoLicenciamentoCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultaContratoFreeCompletedEventHandler(object sender, ConsultaContratoFreeCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void CancelarContratoFreeCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultarSituacaoLicenciamentoTipoCompletedEventHandler(object sender, ConsultarSituacaoLicenciamentoTipoCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultarUrlCompletedEventHandler(object sender, ConsultarUrlCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultaSituacaoContagemCompletedEventHandler(object sender, ConsultaSituacaoContagemCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultarSituacaoLicenciamentoNovoQuantidadeCompletedEventHandler(object sender, ConsultarSituacaoLicenciamentoNovoQuantidadeCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultarSituacaoLicenciamentoNovoCompletedEventHandler(object sender, ConsultarSituacaoLicenciamentoNovoCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultarSituacaoLicenciamentoTipoNovoCompletedEventHandler(object sender, ConsultarSituacaoLicenciamentoTipoNovoCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultarSituacaoLicenciamentoTipoNovoQuantidadeCompletedEventHandler(object sender, ConsultarSituacaoLicenciamentoTipoNovoQuantidadeCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void BuscarSituacaoContratoGestorCompletedEventHandler(object sender, BuscarSituacaoContratoGestorCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void BuscarSituacaoContratoGestorContadorCompletedEventHandler(object sender, BuscarSituacaoContratoGestorContadorCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void ConsultarSituacaoParcelaMesAtualCompletedEventHandler(object sender, ConsultarSituacaoParcelaMesAtualCompletedEventArgs e);
}

#pragma warning restore 1591
