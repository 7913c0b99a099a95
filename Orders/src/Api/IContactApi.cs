/*
 * Declares a single Refit endpoint that posts contact-us data and returns a result message.
 */
using System.Threading.Tasks;
using Orders.Api.Data;
using Refit;

namespace Orders.Api
{
	public interface IContactApi
	{
		[Post("/contact-us")]
		Task<ResultMessageData> ContactUs(ContactUsData contactUsData);
	}
}
