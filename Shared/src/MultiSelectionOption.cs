/*
 * Multi-choice option that adds nothing to its base; OptionBase.Create builds it for option groups
 * whose maximum is not 1, and OptionGroup toggles its selection.
 */
using System;

namespace Shared
{
    public class MultiSelectionOption : SelectionableOption
    {
        public MultiSelectionOption(ItemOptionData data, Action validateGroup, Action onConfiguratorChanged, Action<OptionBase> onSelectOption, int parentChildId, bool isNoneOption = false)
            : base(data, validateGroup, onConfiguratorChanged, onSelectOption, parentChildId, isNoneOption)
        {
        }
    }
}
