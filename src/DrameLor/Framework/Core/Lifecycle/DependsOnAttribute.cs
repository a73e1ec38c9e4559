using System;

namespace DrameLor.Framework.Core.Lifecycle
{
    /// <summary>
    /// The marked root is composed and run after every root of the given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DependsOnAttribute : Attribute
    {
        public DependsOnAttribute(Type rootType)
        {
            RootType = rootType;
        }

        public Type RootType { get; }
    }
}
