/*
 * Static helpers for the wound documentation page that set the image count on the view model's
 * current progress and return the view model or its progress typed as object.
 */
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Core.ViewModels.Interfaces;
using PeltaVex.Core.ViewModels.Misc;
using PeltaVex.Domain.Constants;
using PeltaVex.Domain.Extensions;
using PeltaVex.Domain.Factories.Base;
using PeltaVex.Domain.Services.User;
using PeltaVex.Pages.Base;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace PeltaVex.Pages.CareDocumentation.Management
{
    public partial class WoundDocumentationPage : TallevioContentPage
    {
        /// <summary>
        /// Stores count on the current progress record; if the view model or its CurrentProgress is
        /// null, nothing is stored and no error is raised.
        /// </summary>
        private static void SetImageCount(WoundDocumentationViewModel viewModel, int count)
        {
            if (viewModel?.CurrentProgress is {} progress)
            {
                progress.ImageCount = count;
            }
        }

        /// <summary>
        /// Returns the same instance typed as object, passing null through unchanged.
        /// </summary>
        private static object GetViewModel(WoundDocumentationViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Returns CurrentProgress typed as object, so the result is null when no progress is set.
        /// </summary>
        private static object GetCurrentProgress(WoundDocumentationViewModel viewModel)
        {
            return viewModel.CurrentProgress;
        }
    }
}
