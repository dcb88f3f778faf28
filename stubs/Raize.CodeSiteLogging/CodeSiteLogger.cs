// Stand-in for Raize.CodeSiteLogging (not served by any registry): a category logger whose
// messages are written to System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using System.Drawing;

namespace Raize.CodeSiteLogging
{
    public class CodeSiteLogger
    {
        public CodeSiteLogger()
        {
            Enabled = true;
        }

        public string Category { get; set; }

        /// <summary>
        /// Both colors are stored but never read in this stub; in CodeSite they set the colors the
        /// viewer shows for the category.
        /// </summary>
        public Color CategoryBackColor { get; set; }

        public Color CategoryForeColor { get; set; }

        public bool Enabled { get; set; }

        public void Send(int msgType, string message)
        {
            Write(msgType == CodeSiteMsgType.Note ? "Note" : "Level" + msgType, message);
        }

        public void EnterMethod(string methodName)
        {
            Write("EnterMethod", methodName);
        }

        public void EnterMethod(object obj, string methodName)
        {
            Write("EnterMethod", obj.GetType().Name + "." + methodName);
        }

        public void ExitMethod(string methodName)
        {
            Write("ExitMethod", methodName);
        }

        public void ExitMethod(object obj, string methodName)
        {
            Write("ExitMethod", obj.GetType().Name + "." + methodName);
        }

        public void SendException(Exception e)
        {
            Write("Exception", e.ToString());
        }

        public void SendException(string message, Exception e)
        {
            Write("Exception", message + Environment.NewLine + e);
        }

        public void SendStackTrace(string message)
        {
            Write("StackTrace", message + Environment.NewLine + Environment.StackTrace);
        }

        public void SendXmlData(string message, string xmlData)
        {
            Write("XmlData", message + Environment.NewLine + xmlData);
        }

        private void Write(string kind, string message)
        {
            if (Enabled)
            {
                Trace.WriteLine(string.Format("[{0}] {1}", kind, message), Category);
            }
        }
    }
}
