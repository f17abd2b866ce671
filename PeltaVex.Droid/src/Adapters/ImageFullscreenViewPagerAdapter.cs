/*
 * Feeds a RecyclerView pager with full-screen zoomable images. The constructor keeps its own list
 * holding only those attachments whose IsImage check passes, so later changes to the passed
 * collection do not reach this adapter. Binding decodes an item's bytes into a bitmap for the zoom
 * view, and OnItemRemove edits the private list before notifying the RecyclerView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.ViewModels;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Models;
using PeltaVex.Droid.ViewHolders;
using AndroidX.RecyclerView.Widget;

namespace PeltaVex.Droid.Adapters
{
    public class ImageFullscreenViewPagerAdapter : RecyclerView.Adapter
    {
        private readonly List<global::PeltaVex.Core.Models.Image> _imageAttachments = new List<global::PeltaVex.Core.Models.Image>();

        public ImageFullscreenViewPagerAdapter(MvxObservableCollection<global::PeltaVex.Core.Models.Image> attachments)
        {
            // Replaces the empty list from the field initializer with a filtered copy; non-image
            // attachments never get a page.
            _imageAttachments = attachments.Where(a => a.IsImage()).ToList();
        }

        public override int ItemCount => _imageAttachments.Count();

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var constraintLayout = (RelativeLayout)holder.ItemView;
            var imageViewFullscreenAttachment = constraintLayout.FindViewById<Com.Jsibbold.Zoomage.ZoomageView>(Resource.Id.imageViewFullscreenAttachment);
            // When the position is out of range, or the item or its bytes are null, the view is
            // left as it is.
            if (position < _imageAttachments.Count())
            {
                var imageAttachment = _imageAttachments.ElementAt(position);
                if (imageAttachment != null && imageAttachment.ImageBytes != null)
                {
                    // Decodes the whole byte array at full size, with no scaling.
                    var bitmap = BitmapFactory.DecodeByteArray(imageAttachment.ImageBytes, 0, imageAttachment.ImageBytes.Length);
                    imageViewFullscreenAttachment.SetImageBitmap(bitmap);
                }
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var context = global::Android.App.Application.Context;
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            var itemView = inflater.Inflate(Resource.Layout.row_fullscreen_image_viewpager, parent, false)!;
            return new ImageFullscreenViewHolder(itemView);
        }

        public void OnItemRemove(int position)
        {
            _imageAttachments.RemoveAt(position);
            NotifyItemRemoved(position);
            // Rebinds the items that shifted down. Removing position 1 from four items leaves
            // three, so the range is position 1 with a count of 2.
            NotifyItemRangeChanged(position, ItemCount - position);
        }
    }
}
