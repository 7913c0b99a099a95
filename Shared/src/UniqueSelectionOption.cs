/*
 * Reuses SelectionableOption unchanged, passing every argument through; onConfiguratorChanged
 * fills the base's price-update slot. It adds no members of its own, so it behaves exactly like
 * its base and differs only by type.
 */
using System;

namespace Shared
{
    public class UniqueSelectionOption : SelectionableOption
    {
        public UniqueSelectionOption(ItemOptionData data,
                                                        Action validateGroup,
                                                        Action onConfiguratorChanged,
                                                        Action<OptionBase> onSelectOption,
                                                        int parentChildId,
                                                        bool isNoneOption = false)
                                                            : base(data, validateGroup, onConfiguratorChanged, onSelectOption, parentChildId, isNoneOption)
        {
        }
    }
}
