/*
 * Backs the promo code popup. It trims the typed code, asks the discount service for the matching
 * deal, and tries to apply it to the current order. Only a successful apply closes the popup and
 * completes the task source the caller awaits. Every other outcome shows an alert and leaves the
 * popup open for another try.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Orders.Api.Data;
using Rg.Plugins.Popup.Services;
using Shared;
using UXDivers.Grial;

namespace Orders.ViewModels
{
    public class PromoCodeViewModel : DealViewModelBase
    {
        private readonly TaskCompletionSource<PromoCodeResult> _tsc;
        private string _promoCode;

        public PromoCodeViewModel(TaskCompletionSource<PromoCodeResult> tsc)
            : base(null)
        {
            _tsc = tsc;
            SubmitCommand = new XCommand(OnSubmit);
        }
        
        public ICommand SubmitCommand { get; }

        public string PromoCode
        {
            get => _promoCode;
            set => SetProperty(ref _promoCode, value);
        }

        private async Task OnSubmit()
        {
            // An empty code does nothing and shows no alert.
            if (!string.IsNullOrEmpty(PromoCode))
            {
                var trimmedCode = PromoCode.Trim();

                var result = await ExecuteBlocking<string, int, string, ResultObjectData<DiscountData>>(DiscountServices.GetDeal, StorageServices.LatestStore?.LocationGuid, (int)StorageServices.OrderType, trimmedCode);
                // A non-empty message from the service is shown as it is and takes priority over
                // any returned deal.
                if (result != null && result.Succeeded && !string.IsNullOrEmpty(result.Result.Message))
                {
                    await DialogServices.DisplayAlertAsync(string.Empty, result.Result.Message, DefaultErrorOkButton);
                }
                else if (result.Succeeded)
                {
                    var discount = result.Result.Data;
                    // A deal id of 0 is treated as no matching coupon.
                    if (discount.Id != 0)
                    {
                        // The deal is marked as a promo code and set to apply continuously before
                        // ApplyDeal receives it.
                        discount.IsPromoCode = true;
                        discount.ApplyContinuously = true;

                        var applyResult = await ApplyDeal(discount, trimmedCode);
                        if (applyResult.Result == DiscountResultType.Apply)
                        {
                            PopupNavigation.Instance.PopAsync().Forget();

                            // The result carries PromoCode as typed, not the trimmed code sent to
                            // the service.
                            _tsc.TrySetResult(new PromoCodeResult(true, PromoCode, discount.Name));
                        }
                        else
                        {
                            await DialogServices.DisplayAlertAsync(string.Empty, applyResult.Message, DefaultErrorOkButton);
                        }
                    }
                    else
                    {
                        await DialogServices.DisplayAlertAsync(string.Empty, "The coupon code supplied is not applicable or incorrect", DefaultErrorOkButton);
                    }
                }
            }
        }
    }

    public class PromoCodeResult
    {
        public PromoCodeResult(bool success, string promoCode, string dealName)
        {
            Success = success;
            PromoCode = promoCode;
            DealName = dealName;
        }

        public bool Success { get; set; }
        public string PromoCode { get; set; }
        public string DealName { get; set; }
    }
}
