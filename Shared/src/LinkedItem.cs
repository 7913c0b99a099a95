/*
 * Plain data holder that pairs a name with item and structure ids and a completed flag. The
 * constructor sets all four, and they stay publicly writable afterwards.
 */
namespace Shared
{
    public class LinkedItem
    {
        public string Name { get; set; }
        public int ItemId { get; set; }
        public int StructureId { get; set; }
        public bool Completed { get; set; }

        public LinkedItem(string name, int itemId, int structureId, bool completed)
        {
            Name = name;
            ItemId = itemId;
            StructureId = structureId;
            Completed = completed;
        }
    }
}
