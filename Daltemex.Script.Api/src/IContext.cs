namespace Daltemex.Script.Api
{
    /// <summary>
    /// The <see cref="IContext"/> interface provides a generic interface for accessing
    /// the state of a system.
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// Gets the an object indicating the changed item associated
        /// with an event. The particular ChangedItem will vary based upon
        /// the type of event for example.
        /// 
        /// When a StateChanged event occurs, ChangeItem will be a string
        /// representing the state which is currently active.
        /// </summary>
        object ChangedItem
        {
            // Scripts must cast this to the type that goes with the event. For StateChanged it is
            // a string.
            get;
        }
    }
}
