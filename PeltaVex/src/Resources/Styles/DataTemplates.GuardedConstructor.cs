/*
 * Loads this resource dictionary's compiled XAML, catching any load exception so construction
 * still finishes.
 */
using Microsoft.Maui.Controls.Xaml;

namespace PeltaVex.Resources.Styles;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DataTemplates : ResourceDictionary {
    public DataTemplates() {
        try {            
            InitializeComponent();
        } catch(Exception ex) {
            // Details reach debug output only; callers see no error.
            System.Diagnostics.Debug.WriteLine($"❌ XAML InitializeComponent failed: {ex}");
        }

    }
}
