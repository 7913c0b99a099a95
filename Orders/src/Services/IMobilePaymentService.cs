/*
 * Hook that runs a mobile payment of a decimal amount for a named division and returns its data.
 */
using System.Threading.Tasks;
using Orders.ViewModels;

namespace Orders.Services
{
    public interface IMobilePaymentService
    {
        Task<MobilePaymentData> ProcessMobilePayment(string divisionName, decimal amount);
    }
}
