/*
 * Backs a MAUI resource dictionary whose entries are declared in XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace PeltaVex.Resources
{
	public partial class TallevioResources : ResourceDictionary
	{
		public TallevioResources ()
		{
			// Loads the XAML entries; without this call the dictionary stays empty.
			InitializeComponent ();
		}
	}
}
