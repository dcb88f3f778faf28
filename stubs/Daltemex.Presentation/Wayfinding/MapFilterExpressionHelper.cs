// Stand-in for the layout engine's wayfinding filter expressions (Daltemex.Presentation.Wayfinding): a map zone's filter
// is "<token> <operator> <value>" (name or tag; contains or equals), e.g. "name contains Lobby".
using System;

namespace Daltemex.Presentation.Wayfinding
{
    public static class MapFilterExpressionHelper
    {
        /// <summary>The token, operator and value of the filter (the value may hold spaces); null when it has fewer than three parts.</summary>
        public static string[] ParseString(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
                return null;
            var pieces = expression.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (pieces.Length < 3)
                return null;
            pieces[2] = pieces[2].Trim();
            return pieces;
        }

        public static bool IsStringAToken(string piece, string token)
        {
            return string.Equals(piece == null ? null : piece.Trim(), token, StringComparison.OrdinalIgnoreCase);
        }

        public static string BuildString(string token, string op, string value)
        {
            return token + " " + op + " " + value;
        }
    }
}
