/*
 * Looks up an application-wide resource by key and returns it as T.
 */
using Xamarin.Forms;

namespace Orders
{
    public static class ResourceHelper
    {
        public static T FindResource<T>(string resourceKey)
        {
            // A missing Application.Current, an absent key, or a value of another type all end in
            // default(T).
            if (Application.Current?.Resources is { } resourentities
                && resourentities.TryGetValue(resourceKey, out var resource))
            {
                if (resource is T tresource)
                {
                    return tresource;
                }
                else if (resource is OnPlatform<T> pres)
                {
                    return pres;
                }
            }

            // fail gracefully
            return default;
        }
    }
}
