namespace PeltaVex.Pages;

public partial class LoginPage
{
    /// <summary>
    /// Nothing to do here: the grid's parts follow the orientation through their OnOrientation
    /// bindings.
    /// </summary>
    private void MainGrid_SizeChanged(object sender, EventArgs e)
    {
    }
}
