namespace Prinonor.MvvmCross.Plugins.Popup
{
    /// <summary>
    /// Callback that receives an address.
    /// </summary>
    /// <param name="address">The address received.</param>
    public delegate void ReceiveAddressDelegate(string address);
}
