/*
 * Gives ClientOverviewPage's nested, sealed PageClosure class a public parameterless constructor
 * that does no work of its own.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Shapes;
using PeltaVex.Pages.Base;
using PeltaVex.Services;
using PeltaVex.BusinessLogic.Application.Clients;
using PeltaVex.Resources.i18n;

namespace PeltaVex.Pages;

public partial class ClientOverviewPage : TallevioContentPage
{
    private sealed partial class PageClosure
    {
        /// <summary>
        /// Takes no arguments and runs no statements, so callers can create it with new
        /// PageClosure().
        /// </summary>
        public PageClosure()
        {
        }
    }
}
