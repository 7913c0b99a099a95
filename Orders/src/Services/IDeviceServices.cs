/*
 * Platform hook that returns an identifier string for the current device.
 */
namespace Orders.Services
{
    public interface IDeviceServices
    {
        string GetDeviceId();
    }
}
