using PeltaVex.Core.Constants;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Requests.CareDocumentation;
using PeltaVex.Core.Services.Glossary;
using PeltaVex.Interfaces;
using PeltaVex.Pages.Base;
using PeltaVex.Utility;

namespace PeltaVex.Pages.CareDocumentation;

/// <summary>
/// Page to display vital values list.
/// </summary>
public partial class VitalValuesListPage : TallevioContentPage
{
}
