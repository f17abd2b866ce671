/*
 * Attribute allowed on classes, constructors, delegates, enums, events, fields, interfaces,
 * methods, properties and structs. It holds two flags and no logic, and code coverage tools skip
 * it.
 */
namespace PeltaVex.Core.RefitInternalGenerated {
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
    [System.AttributeUsageAttribute(System.AttributeTargets.Class | System.AttributeTargets.Constructor | System.AttributeTargets.Delegate | System.AttributeTargets.Enum | System.AttributeTargets.Event | System.AttributeTargets.Field | System.AttributeTargets.Interface | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Struct)]
    internal sealed class PreserveAttribute : System.Attribute {
        public bool AllMembers;
        public bool Conditional;
    }
}
