/*
 * The four wound documentation menu actions are document, copy, stop and show progress.
 */
namespace PeltaVex.Core.ViewModels.CareDocumentation;

public enum WoundDocumentationMenuType
{
    MakeDocument,
    Copy,
    Stop,
    ShowProgress
}
