/*
 * Carries one debug message string to IDebugListener.MessageWritten handlers; the constructor sets
 * it, and it cannot be changed afterwards.
 */
using System;

namespace Daltemex.Script.Api
{
    public class DebugMessageEventArgs : EventArgs
    {
        private string _Message = string.Empty;

        public DebugMessageEventArgs(string message)
        {
            this.Message = message; 
        }

        public string Message
        {
            get
            {
                return this._Message;
            }
            private set
            {
                this._Message = value;
            }
        }
    }
}
