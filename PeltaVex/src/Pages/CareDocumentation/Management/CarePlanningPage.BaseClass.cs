using System.Runtime.CompilerServices;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Infrastructure.Enums;
using Plainer.Maui.Controls;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class CarePlanningPage : TallevioContentPage
{
	
}
