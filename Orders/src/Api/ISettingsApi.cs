/*
 * Declares one Refit endpoint that fetches global settings and takes no arguments.
 */
using System.Threading.Tasks;
using Orders.Api.Data;
using Refit;
using Shared;

namespace Orders.Api
{
	public interface ISettingsApi
	{
		[Get("/settings/global")]
		Task<GlobalSettingsData> GlobalSettings();
	}
}
