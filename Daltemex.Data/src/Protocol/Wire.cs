using System.Text;

namespace Daltemex.Data.Protocol
{
    /// <summary>
    /// The line form of the data-server protocol: one request, answer or event per line, its
    /// fields separated by tabs; backslash, tab and line breaks inside a field are escaped.
    /// Requests: HELLO app (answered with the server's name and its state as name=0|1 fields), TREE, MKDIR path, PUT path type value, SET path value,
    /// META path system|user xml, DEL path, REN path name, FILE path base64 (an item's file), FILEGET path, FILECOPY path sourcepath,
    /// CMD target source type data, LICENSE/REGISTER .... Answers: OK [fields],
    /// ERR message, REFUSED message. Events sent to the other clients: EVT op fields.
    /// </summary>
    internal static class Wire
    {
        public static string Join(params string[] fields)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append('\t');
                }
                foreach (var ch in fields[i] ?? string.Empty)
                {
                    switch (ch)
                    {
                        case '\\': sb.Append("\\\\"); break;
                        case '\t': sb.Append("\\t"); break;
                        case '\n': sb.Append("\\n"); break;
                        case '\r': sb.Append("\\r"); break;
                        default: sb.Append(ch); break;
                    }
                }
            }
            return sb.ToString();
        }

        public static string[] Split(string line)
        {
            var parts = line.Split('\t');
            for (int i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                if (part.IndexOf('\\') < 0)
                {
                    continue;
                }
                var sb = new StringBuilder(part.Length);
                for (int j = 0; j < part.Length; j++)
                {
                    var ch = part[j];
                    if (ch == '\\' && j + 1 < part.Length)
                    {
                        j++;
                        switch (part[j])
                        {
                            case 't': sb.Append('\t'); break;
                            case 'n': sb.Append('\n'); break;
                            case 'r': sb.Append('\r'); break;
                            default: sb.Append(part[j]); break;
                        }
                    }
                    else
                    {
                        sb.Append(ch);
                    }
                }
                parts[i] = sb.ToString();
            }
            return parts;
        }
    }
}
