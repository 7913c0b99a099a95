/*
 * Refit contract with a single call that posts contact-us feedback and returns a result message.
 */
using Orders.Api.Data;
using Refit;
using System.Threading.Tasks;

namespace Orders.Api
{
    public interface IContactApi
    {
        [Post("/user/feedback")]
        Task<ResultMessageData> ContactUs(ContactUsData contactUsData);
    }
}
