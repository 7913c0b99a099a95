// Stand-in for Prism's container layer (Prism.Ioc and Prism.Unity): no build of Prism is served here,
// so registrations and resolutions hand on to the served Unity container.
using System;
using System.Linq;
using Prism.Mvvm;
using Prism.Navigation;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    /// <summary>
    /// Prism's IContainerRegistry declares more members than these six, such as other Register and
    /// RegisterSingleton overloads; code calling them will not build against this stub.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry Register(Type from, Type to, string name);
        bool IsRegistered(Type type);
        bool IsRegistered(Type type, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
            => registry.RegisterInstance(typeof(T), instance);

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
            => registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom
            => registry.Register(typeof(TFrom), typeof(TTo), name);

        public static IContainerRegistry Register<T>(this IContainerRegistry registry)
            => registry.Register(typeof(T), typeof(T));

        public static bool IsRegistered<T>(this IContainerRegistry registry) => registry.IsRegistered(typeof(T));

        /// <summary>
        /// Makes TView reachable by navigation under name (default: the type's name). Its view model
        /// is found by convention when the page is built.
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
            => RegisterForNavigation(registry, typeof(TView), null, name);

        /// <summary>
        /// Makes TView reachable by navigation under name (default: the type's name), with TViewModel
        /// as its view model.
        /// </summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
            => RegisterForNavigation(registry, typeof(TView), typeof(TViewModel), name);

        /// <summary>
        /// Prism's generic RegisterForNavigation methods constrain TView to Page at compile time;
        /// these do not, so a non-Page view is caught only here at run time with an
        /// ArgumentException.
        /// </summary>
        static void RegisterForNavigation(IContainerRegistry registry, Type view, Type viewModel, string name)
        {
            if (!typeof(Page).IsAssignableFrom(view))
            {
                throw new ArgumentException($"{view.Name} is not a Page.");
            }

            name = string.IsNullOrEmpty(name) ? view.Name : name;
            registry.Register(typeof(object), view, name);
            PageNavigationRegistry.Register(name, view);
            if (viewModel != null)
            {
                ViewModelLocator.Register(view, viewModel);
            }
        }
    }

    /// <summary>
    /// The IContainerExtension over a Unity container. Register is transient, RegisterSingleton one
    /// instance per container. Pages are built with their parameterless constructor.
    /// </summary>
    internal class UnityContainerExtension : IContainerExtension
    {
        readonly IUnityContainer _container = new UnityContainer();

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            _container.RegisterInstance(type, null, instance, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            _container.RegisterType(from, to, null, new ContainerControlledLifetimeManager(), Members(to));
            return this;
        }

        public IContainerRegistry Register(Type from, Type to) => Register(from, to, null);

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            _container.RegisterType(from, to, name, new TransientLifetimeManager(), Members(to));
            return this;
        }

        public bool IsRegistered(Type type) => _container.IsRegistered(type);

        public bool IsRegistered(Type type, string name) => _container.IsRegistered(type, name);

        public object Resolve(Type type) => _container.Resolve(type, null);

        public object Resolve(Type type, string name) => _container.Resolve(type, name);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
            => _container.Resolve(type, null, parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray());

        /// <summary>
        /// Prism's Unity extension adds no injection members, so Unity builds with the constructor
        /// having the most parameters it can resolve; here a page with a parameterless constructor
        /// is always built through that one.
        /// </summary>
        static InjectionMember[] Members(Type to)
            => typeof(Page).IsAssignableFrom(to) && to.GetConstructor(Type.EmptyTypes) != null
                ? new InjectionMember[] { new InjectionConstructor() }
                : new InjectionMember[0];
    }
}
