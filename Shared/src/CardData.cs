using System;

namespace Shared
{
    /// <summary>
    /// A buddy card: a prepaid number of deal uses, protected by a PIN.
    /// </summary>
    public class CardData
    {
        public int Id { get; set; }
        public string Number { get; set; }
        public string FormattedNumber { get; set; }
        public string Pin { get; set; }
        public int UsesRemaining { get; set; }
        public double Progress { get; set; }
        public bool HasExpirationDate { get; set; }
        public DateTime DateExpires { get; set; }
    }

    public class SaveBuddyCardData
    {
        public string UserGuid { get; set; }
        public string Number { get; set; }
        public string Pin { get; set; }
    }
}
