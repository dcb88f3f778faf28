using System.Collections.Generic;

namespace Daltemex.Script.Execution.Validation
{
    public class ValidationMessageEqualityComparer : IEqualityComparer<ValidationMessage>
    {
        // Messages are equal if their type, category, text and line range are equal.
        public bool Equals(ValidationMessage x, ValidationMessage y)
        {
            // A null argument throws here rather than comparing as equal.
            if (x.Type != y.Type)
                return false;

            if (x.Category != y.Category)
                return false;

            if (x.Message != y.Message)
                return false;

            if (x.StartLine != y.StartLine)
                return false;

            if (x.EndLine != y.EndLine)
                return false;

            return true;
        }

        // If Equals() returns true for a pair of objects 
        // then GetHashCode() must return the same value for these objects.

        public int GetHashCode(ValidationMessage obj)
        {
            // Equal messages give equal strings and so equal hashes; changing ToString must keep
            // all five fields.
            return obj.ToString().GetHashCode();
        }
    }
}
