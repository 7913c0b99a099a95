/*
 * Declares an attribute with two public flags and no behavior of its own. It can be placed on
 * classes, structs, enums, constructors, methods, properties, fields, events, interfaces and
 * delegates, and is excluded from code coverage.
 */
namespace Shared.RefitInternalGenerated
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [AttributeUsage (
        AttributeTargets.Class
        | AttributeTargets.Struct
        | AttributeTargets.Enum
        | AttributeTargets.Constructor
        | AttributeTargets.Method
        | AttributeTargets.Property
        | AttributeTargets.Field
        | AttributeTargets.Event
        | AttributeTargets.Interface
        | AttributeTargets.Delegate)]
    [ExcludeFromCodeCoverage]
    internal sealed class PreserveAttribute : System.Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
