/*
 * Returns the running process's user domain name and user name, each read directly from
 * Environment.
 */
using System;

namespace CleanSweep
{
    public class TelvidorLogin
    {
        public string GetDomainName()
        {
            return Environment.UserDomainName;
        }
         public string GetUserName()
        {
            return Environment.UserName;
        }

         public TelvidorLogin()
         {
         }
    }
}
