/*
 * There are two login modes, and Organization, as value 0, is the default.
 */
namespace PeltaVex.Core.ViewModels;
public enum LoginMode
{
    Organization,
    User,
}
