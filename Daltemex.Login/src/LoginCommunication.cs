/*
 * Wraps a WCF ChannelFactory for an LDAP authentication contract and turns an authentication
 * result into a true or false answer, showing a message box on failure. Dispose runs Cleanup once,
 * and Cleanup closes and drops the factory through StopService.
 */
using System;
using System.ServiceModel;
using System.Windows;
using Daltemex.BackboneHelper;

namespace Daltemex.Login
{
    public class LoginCommunication : IDisposable
    {
        ChannelFactory<IAuthenticateLdap> _ChannelFactory;
        private bool _Disposed;

        /// <summary>
        /// Dispose member
        /// </summary>
        protected bool Disposed { get { lock (this) { return _Disposed; } } }

        /// <summary>
        /// Dispose objects.
        /// </summary>
        public void Dispose()
        {
            // Locking on this instance makes Dispose and the Disposed getter agree, and the flag
            // makes every call after the first do nothing.
            lock (this)
            {
                if (_Disposed == false)
                {
                    Cleanup();
                    _Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }                
        }

        /// <summary>
        /// Dispose objects.
        /// </summary>
        protected virtual void Cleanup()
        {
            this.StopService();
        }
        

        public bool Validate()
        {
            AuthErrorEnum result = Request();

            if (result == AuthErrorEnum.Good)
                return true;

            // Any result other than Good or ConnectionProblem, including Waiting, is reported as
            // incorrect credentials.
            if (result == AuthErrorEnum.ConnectionProblem)
                MessageBox.Show("Could not connect to the Data Server");
            else
                MessageBox.Show("Incorrect credentials");

            return false;
        }

        private AuthErrorEnum Request()
        {            
            return AuthErrorEnum.Waiting;
        }

        internal void StopService()
        {
            if (_ChannelFactory != null)
            {
                // Errors from Close are swallowed and the field is nulled in every case, so
                // StopService can be called again without effect.
                if (_ChannelFactory.State != CommunicationState.Closed)
                {
                    try
                    {
                        _ChannelFactory.Close();
                    }
                    catch { }
                }
            }            

            _ChannelFactory = null;
        }
    }
}
