using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// What the attributes dialog returns for an option; Successed is false when it was closed
    /// without saving.
    /// </summary>
    public class AttributesConfigureResult
    {
        public AttributesConfigureResult(bool successed, bool isAdvanceHalfAndHalfEnabled, LightOption selectedLightOption, List<SavedAttribute> attributes)
        {
            Successed = successed;
            IsAdvanceHalfAndHalfEnabled = isAdvanceHalfAndHalfEnabled;
            SelectedLightOption = selectedLightOption;
            Attributes = attributes;
        }

        public bool Successed { get; set; }
        public bool IsAdvanceHalfAndHalfEnabled { get; set; }
        public LightOption SelectedLightOption { get; set; }
        public List<SavedAttribute> Attributes { get; set; }
    }
}
