// Stand-in for the layout engine's bound media selector (Daltemex.Presentation.Data): the media of a property bound to
// data, whose reference comes from the binding; the designers keep its reference as a plain media selector when the
// binding is cleared.
namespace Daltemex.Presentation.Data
{
    public class BindingValueMediaSelector : MediaSelector
    {
        public BindingValueMediaSelector() { }
        public BindingValueMediaSelector(IDataReference dataReference) : base(dataReference) { }
    }
}
