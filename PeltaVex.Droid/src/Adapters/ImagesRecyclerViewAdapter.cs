/*
 * Shows the progress images from ProgressPhotosViewModel in a RecyclerView, decoding each image's
 * bytes into a bitmap when a row is bound. The list is never copied: ItemCount and every lookup by
 * position read _viewModel.Progress.Images directly. Each holder comes from OnCreateViewHolder and
 * gets this adapter, so taps on a row or its delete button return here by position. From here they
 * go to the view model to show the image full screen or to request deletion.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PeltaVex.Core.Models;
using PeltaVex.Core.ViewModels;
using PeltaVex.Droid.Controls;

namespace PeltaVex.Droid.Adapters
{
	public class ImagesRecyclerViewAdapter : RecyclerView.Adapter
	{
	private readonly ProgressPhotosViewModel _viewModel;
    private readonly Activity _context;

    public ImagesRecyclerViewAdapter(
        ProgressPhotosViewModel vm,
        Activity activity)
    {
        _viewModel = vm;
        _context = activity;
    }

    /// <summary>
    /// Reads go straight to the view model's list. An assignment discards the value and only calls
    /// NotifyDataSetChanged so bound rows are refreshed.
    /// </summary>
    public IList<Image> ImageWrappers
    {
        get
        {
            return _viewModel.Progress.Images;
        }
        set
        {
            NotifyDataSetChanged();
        }
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        var vh = (RelativeLayout)holder.ItemView;

        // Positions at or beyond ItemCount yield null, and binding stops before touching the
        // views.
        var currentElement = position < ItemCount
            ? ImageWrappers.ElementAt(position)
            : null;

        var imageview = vh.FindViewById<ImageView>(Resource.Id.image_view_preview_image);

        if(currentElement == null)
        {
            return;
        }

        // A null ImageBytes gives a null bitmap, which clears the preview instead of keeping a
        // recycled row's picture.
        Bitmap bitmap = currentElement.ImageBytes == null
            ? null
            : BitmapFactory.DecodeByteArray(currentElement.ImageBytes, 0, currentElement.ImageBytes.Length);

        imageview.SetImageBitmap(bitmap);

        var imagebutton = vh.FindViewById<Android.Widget.ImageButton>(Resource.Id.image_button_delete);
        // The button is only ever set to Gone here, never made visible again.
        if (!_viewModel.AllowDelete)
        {
            imagebutton.Visibility = Android.Views.ViewStates.Gone;
        }
    }

    /// <summary>
    /// Checks AllowDelete again, so a delete click cannot reach the view model while deleting is
    /// disabled.
    /// </summary>
    public void DeleteImageButtonClicked(int position)
    {
        if (_viewModel.AllowDelete)
        {
            _viewModel.DeleteImageRequest(ImageWrappers.ElementAt(position));
        }
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(
        Android.Views.ViewGroup parent,
        int viewType)
    {
        // Passing this lets the holder call ItemClicked and DeleteImageButtonClicked with its
        // position.
        return new ItemClickedViewHolder(_context.LayoutInflater.Inflate(Resource.Layout.item_photo_in_gallery, null), this);
    }

    public void ItemClicked(int position)
    {
        _viewModel.ShowFullScreenImage(ImageWrappers.ElementAt(position));
    }

    public override int ItemCount => ImageWrappers.Count;
}

}
