using System.CodeDom;
using System.CodeDom.Compiler;

namespace Daltemex.Playlists.Builder {
    /// <summary>
    /// Parsing States
    /// </summary>
    public enum ParseState {
        /// <summary>
        /// Operand is the first member, so a default ParseState value (0) means the parser is
        /// reading an operand.
        /// </summary>
        Parse_State_Operand,
        Parse_State_Operator,
        Parse_State_Quote,
        Parse_State_OperandFunction,
        Parse_State_Comment
    }

    /// <summary>
    /// Represents the short-circuit state of an IIF expression
    /// </summary>
    public enum IIFShortCircuitState {
        /// <summary>
        /// The condition is evaluated first, so a default state of zero starts there before any
        /// branch is chosen.
        /// </summary>
        ShortCircuit_Condition,
        ShortCircuit_True,
        ShortCircuit_False
    }
}
