/*
 * Turns taps on a gallery row, and on its delete button, into calls on the owning adapter that
 * pass the row's current adapter position.
 */
using AndroidX.RecyclerView.Widget;
using PeltaVex.Droid.Adapters;

namespace PeltaVex.Droid.Controls
{

public class ItemClickedViewHolder : RecyclerView.ViewHolder, Android.Views.View.IOnClickListener
{
private readonly ImagesRecyclerViewAdapter _adapter;

/// <summary>
/// Runtime constructor for wrapping an existing Java object. It leaves _adapter null, so the
/// null-conditional calls below do nothing.
/// </summary>
public ItemClickedViewHolder(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
{
    }
/// <summary>
/// Registers the holder as the row's click listener and subscribes to the delete button. The
/// inflated layout must contain image_button_delete.
/// </summary>
public ItemClickedViewHolder(Android.Views.View itemView, ImagesRecyclerViewAdapter adapter = null)
    : base(itemView)
{
    _adapter = adapter;
    itemView.Clickable = true;
    itemView.SetOnClickListener(this);
    var imagebutton = itemView.FindViewById<Android.Widget.ImageButton>(Resource.Id.image_button_delete);
    imagebutton.Click += ImagebuttonOnClick;
}

private void ImagebuttonOnClick(object sender, System.EventArgs eventArgs)
{
    // AdapterPosition can be NoPosition (-1) while the layout is changing; such clicks
    // are ignored.
    var position = AdapterPosition;
    if (position != RecyclerView.NoPosition)
        _adapter?.DeleteImageButtonClicked(position);
}

/// <summary>
/// Uses the same NoPosition guard as the delete handler.
/// </summary>
public void OnClick(Android.Views.View v)
{
    var position = AdapterPosition;
    if (position != RecyclerView.NoPosition)
        _adapter?.ItemClicked(position);
}
}
}
