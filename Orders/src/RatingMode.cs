/*
 * Whether a rating is shown as stars or as smiles; Stars is the default.
 */
namespace Orders
{
    public enum RatingMode
    {
        Stars,
        Smiles
    }
}
