/*
 * Pairs a success flag with an optional CardData, which is null unless a card is passed.
 */
using Shared;

namespace Shared
{
    public class BuddyCardResult
    {
        public BuddyCardResult(bool success, CardData card = null)
        {
            Success = success;
            Card = card;
        }

        public bool Success { get; set; }
        public CardData Card { get; set; }
    }
}
