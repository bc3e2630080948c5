namespace NOAHBSIntegServerDBCore
{
    /// <summary>
    /// The WCF binding an endpoint of the web integration is configured with.
    /// </summary>
    public enum BindingTypes
    {
        BasicHttpBinding,
        BasicHttpContextBinding,
        WS2007HttpBinding,
        WSDualHttpBinding,
        WSHttpBinding,
        WSHttpContextBinding,
        netTcpBinding,
        msmqIntegrationBinding,
        netMsmqBinding,
        netNamedPipeBinding,
        netPeerTcpBinding,
        ws2007FederationHttpBinding,
        wsFederationHttpBinding,
        customBinding,
        CustomerType
    }
}
