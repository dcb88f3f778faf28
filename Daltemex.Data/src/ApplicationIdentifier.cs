using System;

namespace Daltemex.Data
{
    /// <summary>
    /// Names one application known to the data server (its folder), for sending it commands and
    /// keeping track of it; two identifiers of the same application are equal.
    /// </summary>
    public interface IApplicationIdentifier
    {
    }

    internal sealed class ApplicationIdentifier : IApplicationIdentifier
    {
        private readonly string _Locator;

        public ApplicationIdentifier(string locator)
        {
            _Locator = locator;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ApplicationIdentifier;
            return other != null && string.Equals(other._Locator, _Locator, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(_Locator);
        }

        public override string ToString()
        {
            return _Locator;
        }
    }
}
