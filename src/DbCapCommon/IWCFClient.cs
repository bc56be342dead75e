/*
 * Declares a WCF service contract with three operations that must run over a session-capable
 * binding, as SessionMode.Required demands.
 */
using System.ServiceModel;
using System.Security.Principal;


namespace DbCapCommon
{
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IWCFClient
    {
        [OperationContract]
        int wcfSetupDatabase(bool queueupdate, bool createdatabase);

        [OperationContract]
        int wcfGetVersion();

        [OperationContract]
        void wcfCloseSession();
    }
}
