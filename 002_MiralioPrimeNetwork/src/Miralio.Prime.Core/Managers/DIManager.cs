using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace Miralio.Prime.Core.Managers
{
    /// <summary>
    /// Holds the dependencies that the assemblies and the host register
    /// </summary>
    public static class DIManager
    {
        #region Variables

        private static readonly ConcurrentDictionary<Type, Lazy<object>> _registrations = new ConcurrentDictionary<Type, Lazy<object>>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Register an implementation, made once when first asked for
        /// </summary>
        public static void RegisterSingleton<TInterface, TImplementation>() where TImplementation : TInterface
        {
            _registrations[typeof(TInterface)] = new Lazy<object>(() => Create(typeof(TImplementation)));
        }

        /// <summary>
        /// Register an instance
        /// </summary>
        public static void RegisterInstance<T>(T instance)
        {
            _registrations[typeof(T)] = new Lazy<object>(() => instance);
        }

        /// <summary>
        /// Run the RegisterDependencies of the type that the assembly's DependencyAssembly names
        /// </summary>
        public static void RegisterDependencies(Assembly assembly)
        {
            var type = assembly.GetCustomAttribute<DependencyAssemblyAttribute>().Type;
            type.GetMethod("RegisterDependencies", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        /// <summary>
        /// Get a registered dependency
        /// </summary>
        public static T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        #endregion

        #region Private Methods

        private static object Get(Type type)
        {
            return _registrations[type].Value;
        }

        /// <summary>
        /// Create the type, its constructor's arguments taken from the registrations
        /// </summary>
        private static object Create(Type type)
        {
            var constructor = type.GetConstructors()[0];
            return constructor.Invoke(constructor.GetParameters().Select(x => Get(x.ParameterType)).ToArray());
        }

        #endregion
    }
}
