/*
 * Represents payments attached to a cart; each is tied to a seat by SeatId and carries an
 * immutable Id, Name and Amount. Every concrete type has two constructors: the one marked
 * JsonConstructor restores a saved payment with its Id and state, and the other generates a new
 * Id. Each subclass answers RequireVoid and IsReadonly, and only the VtpPayment family can report
 * RequireVoid true. That family also tracks Voided and Completed flags that raise change
 * notifications. ApplePayment and GooglePayment reuse MobilePayment unchanged.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using System;

namespace Shared
{
    /// <summary>
    /// Abstract, so each payment kind must state whether it needs voiding and whether it is
    /// readonly. The identity fields are get-only and are set only by the constructors.
    /// </summary>
    public abstract class CartPayment : BindableBase
    {
        private bool _isSelected;

        /// <summary>
        /// Newtonsoft.Json calls this constructor on deserialization and matches parameters to JSON
        /// properties by name, so the stored Id survives a round trip.
        /// </summary>
        [JsonConstructor]
        public CartPayment(Guid id, string name, decimal amount, Guid seatId)
        {
            Id = id;
            Name = name;
            Amount = amount;
            SeatId = seatId;
        }

        /// <summary>
        /// Used for a new payment; each call produces a distinct Id.
        /// </summary>
        public CartPayment(string name, decimal amount, Guid seatId)
        {
            Id = Guid.NewGuid();
            Name = name;
            Amount = amount;
            SeatId = seatId;
        }

        public Guid Id { get; }

        public string Name { get; }

        public decimal Amount { get; }

        public abstract bool RequireVoid { get; }

        public abstract bool IsReadonly { get; }

        public Guid SeatId { get; }

        /// <summary>
        /// Selection is UI state and is excluded from JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }

    /// <summary>
    /// A payment backed by a terminal response. RequireVoid is true whenever Response is present,
    /// whatever the Voided flag says.
    /// </summary>
    public class VtpPayment : CartPayment
    {
        private bool _voided;
        private bool _completed;

        /// <summary>
        /// Restores Voided and Completed from JSON. Their setters are protected, so outside code
        /// changes them only through Void and Complete.
        /// </summary>
        [JsonConstructor]
        public VtpPayment(Guid id, string name, decimal amount, Guid seatId, GenericVTPResponse response, bool voided, bool completed)
                                : base(id, name, amount, seatId)
        {
            Voided = voided;
            Completed = completed;
            Response = response;
        }

        /// <summary>
        /// A new VtpPayment starts with Voided and Completed both false.
        /// </summary>
        public VtpPayment(string name,
                        decimal amount,
                        Guid seatId,
                        GenericVTPResponse response)
                        : base(name, amount, seatId)
        {
            Response = response;
        }

        public GenericVTPResponse Response { get; }

        public override bool RequireVoid
        {
            get => Response != null;
        }

        public override bool IsReadonly { get => false; }

        public bool Voided
        {
            get => _voided;
            protected set => SetProperty(ref _voided, value);
        }

        public bool Completed
        {
            get => _completed;
            protected set => SetProperty(ref _completed, value);
        }

        /// <summary>
        /// Void and Complete only ever set their flag to true, and nothing in these types clears it
        /// again. SetProperty raises PropertyChanged only on the first change.
        /// </summary>
        public void Void() => Voided = true;

        public void Complete() => Completed = true;
    }

    public class AuthorizationPayment : VtpPayment
    {
        [JsonConstructor]
        public AuthorizationPayment(Guid id, string name, decimal amount, Guid seatId, GenericVTPResponse response, bool voided, bool completed)
                                : base(id, name, amount, seatId, response, voided, completed)
        {
      
        }

        /// <summary>
        /// Unlike SalePayment, the caller chooses Completed, so an authorization can start
        /// incomplete and be marked done through Complete.
        /// </summary>
        public AuthorizationPayment(string name,
                                    decimal amount,
                                    Guid seatId,
                                    GenericVTPResponse response = null,
                                    bool voided = false,
                                    bool completed = false)
                                : base(name, amount, seatId, response)
        {
            Voided = voided;
            Completed = completed;
        }
    }

    public class SalePayment : VtpPayment
    {
        [JsonConstructor]
        public SalePayment(Guid id, string name, decimal amount, Guid seatId, GenericVTPResponse response, bool voided, bool completed)
                                : base(id, name, amount, seatId, response, voided, completed)
        {
        }

        /// <summary>
        /// A new sale is always marked Completed; only Voided is chosen by the caller.
        /// </summary>
        public SalePayment(string name,
                           decimal amount,
                           Guid seatId,
                          GenericVTPResponse response = null,
                          bool voided = false)
                          : base(name, amount, seatId, response)
        {
            Voided = voided;
            Completed = true;
        }
    }

    public class CashPayment : CartPayment
    {
        [JsonConstructor]
        public CashPayment(Guid id, string name, decimal amount, Guid seatId) : base(id, name, amount, seatId)
        {
        }

        public CashPayment(string name, decimal amount, Guid seatId) : base(name, amount, seatId)
        {
        }

        public override bool RequireVoid { get => false; }

        public override bool IsReadonly { get => false; }
    }

    public class HouseCreditPayment : CartPayment
    {
        [JsonConstructor]
        public HouseCreditPayment(Guid id, string name, decimal amount, Guid seatId) : base(id, name, amount, seatId)
        {
        }

        public HouseCreditPayment(string name, decimal amount, Guid seatId) : base(name, amount, seatId)
        {
        }

        public override bool IsReadonly { get => false; }

        public override bool RequireVoid { get => false; }
    }

    public class GiftCardPayment : CartPayment
    {
        /// <summary>
        /// The parameter is spelled acount, so JsonProperty("Account") is what binds it to the
        /// serialized Account property during deserialization.
        /// </summary>
        [JsonConstructor]
        public GiftCardPayment(Guid id, string name, decimal amount, Guid seatId, [JsonProperty("Account")] string acount, string cv) : base(id, name, amount, seatId)
        {
            Account = acount;
            Cv = cv;
        }

        public GiftCardPayment(string name, decimal amount, Guid seatId, string acount, string cv) : base(name, amount, seatId)
        {
            Account = acount;
            Cv = cv;
        }

        public string Account { get; }
        public string Cv { get; }

        public override bool RequireVoid { get => false; }

        /// <summary>
        /// Gift card, mobile and credit card payments report IsReadonly true, while cash and house
        /// credit report false.
        /// </summary>
        public override bool IsReadonly { get => true; }
    }

    public class ApplePayment : MobilePayment
    {
        [JsonConstructor]
        public ApplePayment(Guid id, string name, decimal amount, Guid seatId, string token) : base(id, name, amount, seatId, token)
        {
        }
        public ApplePayment(string name, decimal amount, Guid seatId, string token) : base(name, amount, seatId, token)
        {
        }
    }

    public class GooglePayment : MobilePayment
    {
        [JsonConstructor]
        public GooglePayment(Guid id, string name, decimal amount, Guid seatId, string token) : base(id, name, amount, seatId, token)
        {
        }
        public GooglePayment(string name, decimal amount, Guid seatId, string token) : base(name, amount, seatId, token)
        {
        }
    }

    public class MobilePayment : CartPayment
    {
        [JsonConstructor]
        public MobilePayment(Guid id, string name, decimal amount, Guid seatId, string token) : base(id, name, amount, seatId)
        {
            Token = token;
        }

        public MobilePayment(string name, decimal amount, Guid seatId, string token) : base(name, amount, seatId)
        {
            Token = token;
        }

        public string Token { get; }

        public override bool RequireVoid { get => false; }

        public override bool IsReadonly { get => true; }
    }

    public class CreditCardPayment : CartPayment
    {
        [JsonConstructor]
        public CreditCardPayment(Guid id, string name, decimal amount, Guid seatId, string token, bool save, string expiration) : base(id, name, amount, seatId)
        {
            Token = token;
            Save = save;
            Expiration = expiration;
        }

        public CreditCardPayment(string name, decimal amount, Guid seatId, string token, bool save, string expiration) : base(name, amount, seatId)
        {
            Token = token;
            Save = save;
            Expiration = expiration;
        }

        public string Token { get; }

        public bool Save { get; }

        public string Expiration { get; }

        public override bool RequireVoid { get => false; }

        public override bool IsReadonly { get => true; }
    }
}
