/*
 * Outcome of a store pick: a success flag plus the chosen store, which defaults to null, with both
 * fixed at construction.
 */
namespace Orders.ViewModels
{
    using Shared;

    public class StoreSelectionResult
    {
        #region Constructors

        public StoreSelectionResult(bool succeeded, StoreItemData store = null)
        {
            Succeeded = succeeded;
            Store = store;
        }

        #endregion

        #region Properties

        public bool Succeeded { get; private set; }

        public StoreItemData Store { get; private set; }

        #endregion
    }
}
