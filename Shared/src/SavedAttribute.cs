/*
 * Pairs an attribute id with its chosen AttributeItem; QuantityOption builds these from order
 * data, reusing one id for both.
 */
namespace Shared
{
    public class SavedAttribute
    {
        public SavedAttribute(int id, AttributeItem selectedAttribute)
        {
            Id = id;
            SelectedAttribute = selectedAttribute;
        }

        public int Id { get; set; }

        public AttributeItem SelectedAttribute { get; set; }
    }
}
