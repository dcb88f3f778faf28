using Daltemex.QuickLink.Security.Interfaces;
using System;

namespace Daltemex.QuickLink.Configuration.Models
{
    public class CredentialInfo 
    {
        public string FullUserName { get; set; }

        public string Password { get; set; }

        public string Domain
        {
            get
            {
                if (!string.IsNullOrEmpty(FullUserName))
                {
                    // "corp\svc" splits into two parts and gives "corp" here. "svc" alone, or
                    // "a\b\c", gives an empty string.
                    string[] strs = FullUserName.Split('\\');
                    if (strs.Length == 2)
                    {
                        return strs[0];
                    }
                }

                return string.Empty;                
            }
        }

        public string UserName
        {
            get
            {
                if (!string.IsNullOrEmpty(FullUserName))
                {
                    string[] strs = FullUserName.Split('\\');
                    if (strs.Length == 2)
                    {
                        return strs[1];
                    }
                }

                return string.Empty;
            }
        }

        public bool IsValid { get; set; }
       
		public bool CanPerformAuthentication
        {
            get 
            {
                // This only checks that FullUserName is non-empty. A name without a backslash
                // still passes, even though Domain and UserName then return empty strings.
                return !string.IsNullOrEmpty(FullUserName);                            
            }
        }

    }
}
