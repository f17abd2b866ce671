/*
 * Gives the partial pain protocol page a constructor with no arguments that does nothing beyond
 * calling InitializeComponent.
 */
using PeltaVex.Pages.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.CareDocumentation.Management;
using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Pages.CareDocumentation.Management ;





public partial class PainProtocolPage : TallevioContentPage
{

			
	
		
	
	
	
	public PainProtocolPage()
		{
			InitializeComponent();
		}
		
	
}
