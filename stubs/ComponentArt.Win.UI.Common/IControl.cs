// Stand-in for the ComponentArt control contract (ComponentArt.Win.UI.IControl): what the licence
// check calls on a control it finds unlicensed. Written from part 003's callers.
namespace ComponentArt.Win.UI
{
    public interface IControl
    {
        void TreatAsUnlicensed();
    }
}
