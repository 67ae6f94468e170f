using System;

namespace Miralio.Prime.Core.Managers
{
    /// <summary>
    /// Names the type whose RegisterDependencies registers the assembly's dependencies
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class DependencyAssemblyAttribute : Attribute
    {
        /// <summary>
        /// Get the type that registers the dependencies
        /// </summary>
        public Type Type { get; }

        public DependencyAssemblyAttribute(Type type)
        {
            Type = type;
        }
    }
}
