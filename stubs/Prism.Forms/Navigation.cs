// Stand-in for Prism's navigation contracts and parameters (Prism.Navigation): no build of Prism is
// served here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    /// <summary>
    /// Prism's NavigationMode also has Forward and Refresh; only Back and New exist here.
    /// </summary>
    public enum NavigationMode
    {
        Back,
        New
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }
        int Count { get; }
        IEnumerable<string> Keys { get; }
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        /// <summary>
        /// Prism's INavigationParameters also has GetValues&lt;T&gt;, reading every value of a
        /// repeated key; here only the first entry of a key is readable.
        /// </summary>
        bool TryGetValue<T>(string key, out T value);
    }

    /// <summary>
    /// Keys may repeat; reads take the first entry. Values are converted to the asked type where
    /// they are not of it already (a string "False" read as bool, an int read as an enum...).
    /// </summary>
    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// Prism also offers a constructor that fills the parameters from a query string; only this
        /// empty one is public here.
        /// </summary>
        public NavigationParameters()
        {
        }

        internal NavigationParameters(IEnumerable<KeyValuePair<string, object>> entries, NavigationMode mode)
        {
            if (entries != null)
            {
                _entries.AddRange(entries);
            }

            Mode = mode;
        }

        internal NavigationMode Mode { get; set; }

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public int Count => _entries.Count;

        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            if (!ContainsKey(key))
            {
                return false;
            }

            object raw = this[key];
            if (raw is T typed)
            {
                value = typed;
                return true;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (raw == null)
            {
                return !typeof(T).IsValueType || type != typeof(T);
            }

            try
            {
                if (type.IsEnum)
                {
                    value = (T)(raw is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, raw));
                }
                else if (raw is string text)
                {
                    value = (T)TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
                }
                else
                {
                    value = (T)Convert.ChangeType(raw, type, System.Globalization.CultureInfo.InvariantCulture);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class INavigationParametersExtensions
    {
        /// <summary>
        /// Back when the page is shown again by a go-back, else New.
        /// </summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
            => parameters is NavigationParameters p ? p.Mode : NavigationMode.New;
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    /// <summary>
    /// Paths are view-model names (the names pages were registered under) separated by '/'. A
    /// leading '/' replaces the application's MainPage; "..", one page back per segment; a segment's
    /// "?useModalNavigation=true" pushes it modally. Failures come back in the result's Exception.
    /// </summary>
    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
        Task<INavigationResult> GoBackAsync(params (string Key, object Value)[] parameters);
        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null);
        Task<INavigationResult> NavigateAsync(Uri uri);
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
        Task<INavigationResult> NavigateAsync(Uri uri, params (string Key, object Value)[] parameters);
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
        Task<INavigationResult> NavigateAsync(string name, params (string Key, object Value)[] parameters);
        string GetNavigationUriPath();
    }
}
