/*
 * Once the page gets a BiographyViewModel, its mobility factor items feed the rtb_mfi tabs, and
 * selecting a tab header writes the parsed MobilityFactor back to the item at that index.
 */
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation;

public partial class BiographyPage : TallevioContentPage
{
	public BiographyPage()
	{
		InitializeComponent();
		Title = "Biography";
		// Each binding context change reassigns the items source and replaces the selection
		// handler.
		this.BindingContextChanged += BiographyPage_BindingContextChanged;
	}

    private void BiographyPage_BindingContextChanged(object sender, EventArgs e)
    {
		if (sender is BiographyPage page)
		{
			if (page.BindingContext is Core.ViewModels.CareDocumentation.BiographyViewModel bindingContext)
			{
                rtb_mfi.ItemsSource = bindingContext.MobilityFactorItems;
                rtb_mfi.ItemSelected = (s, evt) =>
                {
                    if (evt is Sharpnado.Tabs.TabItemEventArgs tabEvent)
                    {
						var vw = tabEvent.View;
						if (vw is Label lbl)
						{
							if (lbl.Parent is Sharpnado.Tabs.TabHeaderItem hItem)
							{
                                // Headers whose item source text doesn't parse as a MobilityFactor
                                // change nothing.
                                if (Enum.TryParse(hItem.ItemSource.ToString(), out Core.Enums.MobilityFactor mobilityfactor))
                                {
									Dispatcher.Dispatch(() =>
									{
										// This writes through the view model captured when the
										// handler was set.
										bindingContext.MobilityFactorItems[tabEvent.ItemIndex].MobilityFactor = mobilityfactor;
									});                                    
                                }
                            }
						}
                    }
                };
            }
		}
    }
}
