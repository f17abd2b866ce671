/*
 * Builds a MAUI resource dictionary whose entries are loaded from its markup by
 * InitializeComponent.
 */
namespace PeltaVex.Resources.Styles
{

	public partial class DataTemplates : Microsoft.Maui.Controls.ResourceDictionary
	{
		public DataTemplates ()
		{
			InitializeComponent();
		}
	}
}
