/*
 * Declares a WCF service contract with one Boolean operation taking domain, user name, password
 * and a Windows-authentication flag, and a ClientBase proxy that passes each call straight to its
 * channel.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Security;

[ServiceContract]
public interface IAuthenticateLdap
{
    [OperationContract]
    Boolean Authenticate(String domain, String username, String password, Boolean useWindowsAuthentication);
}
public class AuthenticateClient : ClientBase<IAuthenticateLdap>, IAuthenticateLdap
{
    public bool Authenticate(string domain, string username, string password, bool useWindowsAuthentication)
    {
        return Channel.Authenticate(domain, username, password, useWindowsAuthentication);
    }
}
