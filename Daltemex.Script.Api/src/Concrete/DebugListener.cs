/*
 * Collects debug output as a list of indented message strings and raises MessageWritten for each
 * completed message. Write adds indented text to a buffer. WriteLine adds its text, stores the
 * whole buffer as one message, raises the event and clears the buffer. Indent, Unindent and
 * ClearIndentation set a level that later writes use, in steps of four spaces. ReadAllText returns
 * every stored message with task markers removed by ParseTaskId.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Daltemex.Script.Common;

namespace Daltemex.Script.Api.Concrete
{
    public class DebugListener : IEnumerable<string>, IDebugListener
    {
        private EventHandler<DebugMessageEventArgs> _MessageWritten;
        private int _IndentLevel;
        /// <summary>
        /// Starts as null; string concatenation treats null as empty, so the first Write works
        /// without initialisation.
        /// </summary>
        private string _writeStringBuffer;
        /// <summary>
        /// Together with _LastIndent, this caches the most recently built indent string.
        /// </summary>
        private int _LastIndentLevel;

        public event EventHandler<DebugMessageEventArgs> MessageWritten
        {
            add { _MessageWritten += value; }
            remove { _MessageWritten -= value; }
        }

        private void OnMessageWritten(string message)
        {
            if (_MessageWritten != null)
            {
                _MessageWritten(this, new DebugMessageEventArgs(message));
            }
        }

        public int NumberOfMessages
        {
            get { return _List.Count; }
        }

        public string this[int messageIndex]
        {
            get { return _List[messageIndex]; }
        }

        /// <summary>
        /// Every Write prefixes its own indent, so several Writes before one WriteLine each put an
        /// indent mid-line. At level 1, "a\r\nb" becomes four spaces, "a", CRLF, then twelve spaces
        /// and "b": continuation lines get twice the current indent plus one step. A trailing CRLF
        /// is not matched, so nothing follows it.
        /// </summary>
        public void Write(string s)
        {
            // This RegEx matches carriage-return, line-feed pairs (CRLF) in the string
            // that are followed by another character.
            string regexCRLF = @"\r\n(?=.)";
            string indentedText = string.Empty;
            if (Regex.IsMatch(s, regexCRLF))
            {                
                indentedText = GetIndent() + Regex.Replace(
                    s, 
                    regexCRLF, 
                    "\r\n" + GetIndent() + _Indent + GetIndent());
            }
            else
            {
                indentedText = GetIndent() + s;
            }
            _writeStringBuffer += indentedText;
        }

        public void WriteLine(string s)
        {
            Write(s);
            _List.Add(_writeStringBuffer);
            OnMessageWritten(_writeStringBuffer);
            _writeStringBuffer = string.Empty; // reset our buffer
        }

        public void Indent()
        {
            _IndentLevel++;
        }

        /// <summary>
        /// The level never goes below zero; extra Unindent calls are ignored.
        /// </summary>
        public void Unindent()
        {
            if (_IndentLevel > 0)
            {
                _IndentLevel--;
            }
        }

        public void ClearIndentation()
        {
            _IndentLevel = 0;
        }

        /// <summary>
        /// Multi-line messages are split on CRLF and each part stripped separately; each line is
        /// followed by a line terminator in the result.
        /// </summary>
        public string ReadAllText()
        {
            StringBuilder result = new StringBuilder();
            foreach (var item in _List)
            {
                // The test looks for "\n" but the split uses "\r\n", so a message containing only
                // bare line feeds is kept as one piece.
                if (item.Contains("\n"))
                {
                    var tokens = Regex.Split(item, "\r\n");
                    foreach (var t in tokens)
                    {
                        result.AppendLine(ParseTaskId(t));
                    }
                }
                else
                {
                    result.AppendLine(ParseTaskId(item));
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Builds one four-space step per level, so level 2 gives eight spaces. The result is
        /// rebuilt only when the level differs from the cached one.
        /// </summary>
        private string GetIndent()
        {
            if (_IndentLevel == 0)
            {
                return string.Empty;
            }
            if (_IndentLevel == _LastIndentLevel)
            {
                return _LastIndent;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _IndentLevel; i++)
            {
                sb.Append(_Indent);
            }
            _LastIndentLevel = _IndentLevel;
            _LastIndent = sb.ToString();
            return _LastIndent;
        }

        /// <summary>
        /// Cuts at the first "=INVOKER=" if present, otherwise at the first "=GUID=". For example,
        /// "task=GUID=x" gives "task". Only one marker is cut, so "=GUID=" text before "=INVOKER="
        /// remains.
        /// </summary>
        public static string ParseTaskId(string taskPath)
        {
            // Strip the invoker stamp
            if (taskPath.Contains("=INVOKER="))
            {
                return taskPath.Substring(0, taskPath.IndexOf("=INVOKER="));
            }
            // Strip the GUID token
            if (taskPath.Contains("=GUID="))
            {
                return taskPath.Substring(0, taskPath.IndexOf("=GUID="));
            }
            return taskPath;
        }

        #region IEnumerable members

        public IEnumerator<string> GetEnumerator()
        {
            return _List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _List.GetEnumerator();
        }

        #endregion

        private readonly List<string> _List = new List<string>();
        private string _Indent = "    ";
        private string _LastIndent = string.Empty;
    }
}
