namespace Daltemex
{
    /// <summary>
    /// Defines the interface of a generic factory.
    /// </summary>
    public interface IFactory<T>
    {
        /// <summary>
        /// Create makes a new T; Reset is given an existing item to restore.
        /// </summary>
        T Create();

        void Reset(T itemToReset);
    }
}
