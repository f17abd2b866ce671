/*
 * Shows the view model's progress photos as cards, each with a thumbnail or a fallback icon, a
 * date and a type label. The adapter reads the view model's Images list on every call and keeps no
 * copy of its own. Each bind also binds the row's delete button visibility to AllowDelete, through
 * a binding set owned by the activity. Clicks are passed back to the view model as positions, for
 * opening an attachment or asking to delete one.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Prinonor.Common.MvvmCross.Controls.Containers;
using MvvmCross.Binding.BindingContext;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Models;
using PeltaVex.Core.ViewModels;
using PeltaVex.Droid.Extensions;
using PeltaVex.Droid.ViewHolders;
using PeltaVex.Droid.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

namespace PeltaVex.Droid.Adapters
{
    public class ProgressPhotosRecyclerViewAdapter : RecyclerView.Adapter
    {
        private readonly ProgressPhotosViewModel _viewModel;
        /// <summary>
        /// The activity, used as the owner of the binding set for each row's delete button.
        /// </summary>
        private readonly ProgressPhotosView _context;

        public ProgressPhotosRecyclerViewAdapter(ProgressPhotosViewModel vm, ProgressPhotosView activity)
        {
            _viewModel = vm;
            _context = activity;
        }

        /// <summary>
        /// The getter returns the view model's live list, so ItemCount and binding always follow
        /// it. The setter ignores the assigned value and only calls NotifyDataSetChanged, so any
        /// assignment, even null, just forces a rebind.
        /// </summary>
        public IList<global::PeltaVex.Core.Models.Image> ImageWrappers
        {
            get => _viewModel.Images;
            set
            {
                NotifyDataSetChanged();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var constraintLayout = (ConstraintLayout)holder.ItemView;
            // A position at or beyond ItemCount gives null, and the method then returns before it
            // touches any view.
            var imageAttachment = position < ItemCount ? ImageWrappers.ElementAt(position) : null;
            var cardViewContent = constraintLayout.FindViewById<CardView>(Resource.Id.cardViewContent);
            var imageViewProgress = constraintLayout.FindViewById<ImageView>(Resource.Id.iVProgressAttachment);
            var textViewAttachmentType = constraintLayout.FindViewById<TextView>(Resource.Id.tVAttachmentType);
            var textViewProgressDate = constraintLayout.FindViewById<TextView>(Resource.Id.tVProgressDate);

            if (imageAttachment == null) return;

            // If the bytes are null, the padded type icon, date and type are shown as for bytes
            // that cannot be decoded.
            if (imageAttachment.ImageBytes != null)
            {
                var bitmap = BitmapFactory.DecodeByteArray(imageAttachment.ImageBytes, 0, imageAttachment.ImageBytes.Length);
                // DecodeByteArray returns null when the bytes cannot be decoded as an image. The
                // card then gets the stroke background, 30 pixels of padding and the attachment's
                // type icon instead of a picture.
                if (bitmap == null)
                {
                    cardViewContent.SetBackgroundResource(Resource.Color.stroke);
                    imageViewProgress.SetPadding(30, 30, 30, 30);
                    var iconId = imageAttachment.GetIconIdForAttachment();
                    imageViewProgress.SetImageResource(iconId);
                }
                else
                {
                    // A decoded image gets the bordered card, no padding, and the bitmap after it
                    // passes through the Resize extension with 200.
                    cardViewContent.SetBackgroundResource(Resource.Drawable.cardview_border);
                    imageViewProgress.SetPadding(0, 0, 0, 0);
                    Bitmap resizedBitmap = bitmap.Resize(200);
                    imageViewProgress.SetImageBitmap(resizedBitmap);
                }

                // The date uses two-digit day, month and year fields with a 24-hour time. A null
                // date shows as an empty string.
                textViewProgressDate.Text = imageAttachment.Date?.ToString("dd.MM.yyyy HH:mm") ?? string.Empty;
                // The label prefers the linked ProgressPicture's name and falls back to the
                // attachment's own name.
                textViewAttachmentType.Text = imageAttachment.ProgressPicture != null ? imageAttachment.ProgressPicture.Name : imageAttachment.Name;
            }
            else
            {
                cardViewContent.SetBackgroundResource(Resource.Color.stroke);
                imageViewProgress.SetPadding(30, 30, 30, 30);
                imageViewProgress.SetImageResource(imageAttachment.GetIconIdForAttachment());
                textViewProgressDate.Text = imageAttachment.Date?.ToString("dd.MM.yyyy HH:mm") ?? string.Empty;
                textViewAttachmentType.Text = imageAttachment.ProgressPicture != null ? imageAttachment.ProgressPicture.Name : imageAttachment.Name;
            }

            var deleteButton = constraintLayout.FindViewById<ImageButton>(Resource.Id.ibDeleteImage);
            // A new binding set is created and applied on every bind, for the button in this
            // particular row. The MvxVisibilityValueConverter shows the button when AllowDelete is
            // true.
            var set = _context.CreateBindingSet<ProgressPhotosView, ProgressPhotosViewModel>();
            set.Bind(deleteButton).For("Visibility").To(vm => vm.AllowDelete).WithConversion<MvvmCross.Plugin.Visibility.MvxVisibilityValueConverter>(null);
            set.Apply();
        }

        public void DeleteImageButtonClicked(int position)
        {
            // Deletion is requested only while AllowDelete is true, whatever the button's current
            // visibility.
            if (_viewModel.AllowDelete)
            {
                _viewModel.DeleteImageRequest(position);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var context = global::Android.App.Application.Context;
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // With no root view, the layout_ attributes on the row's top element are not resolved
            // against the parent.
            var itemView = inflater.Inflate(Resource.Layout.row_progress_attachment, null)!;
            return new ItemClickedViewHolder(itemView, this);
        }

        public void ItemClicked(int position)
        {
            // Only the position is passed on, so the view model resolves it against its own Images
            // list.
            _viewModel.OpenAttachment(position);
        }

        public override int ItemCount => ImageWrappers.Count;
    }
}
