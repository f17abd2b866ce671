/*
 * MAUI resource dictionary whose entries come from its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace PeltaVex.Resources.Styles
{
	public partial class Converters : ResourceDictionary
	{
		public Converters()
		{
			// Loads the XAML-declared resources; skipping this leaves the dictionary without them.
			InitializeComponent();
		}
	}
}
