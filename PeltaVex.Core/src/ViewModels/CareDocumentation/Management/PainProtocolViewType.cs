/*
 * Two pain protocol view choices, named only Variant1 and Variant2.
 */
namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;
public enum PainProtocolViewType
{
    Variant1,
    Variant2
}
