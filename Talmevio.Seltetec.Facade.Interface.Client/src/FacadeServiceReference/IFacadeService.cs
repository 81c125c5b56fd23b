namespace Talmevio.Seltetec.Facade.Interface.Client.FacadeServiceReference
{
    using System.CodeDom.Compiler;
    using System.Net.Security;
    using System.ServiceModel;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://facade.example/pensiongold", ConfigurationName="FacadeServiceReference.IFacadeService")]
    public interface IFacadeService
    {
        [OperationContractAttribute(Action="http://facade.example/pensiongold/IFacadeService/ProcessMessage", ReplyAction="http://facade.example/pensiongold/IFacadeService/ProcessMessageResponse", ProtectionLevel=ProtectionLevel.EncryptAndSign)]
        FacadeResponseCollection ProcessMessage(FacadeMessage message);
        
        [OperationContractAttribute(AsyncPattern=true, Action="http://facade.example/pensiongold/IFacadeService/ProcessMessage", ReplyAction="http://facade.example/pensiongold/IFacadeService/ProcessMessageResponse", ProtectionLevel=ProtectionLevel.EncryptAndSign)]
        System.IAsyncResult BeginProcessMessage(FacadeMessage message, System.AsyncCallback callback, object asyncState);
        
        FacadeResponseCollection EndProcessMessage(System.IAsyncResult result);

        [OperationContractAttribute(Action="http://facade.example/pensiongold/IFacadeService/Ping", ReplyAction="http://facade.example/pensiongold/IFacadeService/PingResponse", ProtectionLevel=ProtectionLevel.EncryptAndSign)]
        string Ping();
        
        [OperationContractAttribute(AsyncPattern=true, Action="http://facade.example/pensiongold/IFacadeService/Ping", ReplyAction="http://facade.example/pensiongold/IFacadeService/PingResponse", ProtectionLevel=ProtectionLevel.EncryptAndSign)]
        System.IAsyncResult BeginPing(System.AsyncCallback callback, object asyncState);
        
        string EndPing(System.IAsyncResult result);
    }
}
