/*
 * Picks one of two row layouts for each list item according to its model type. Service rows get
 * view type 0 and everything else gets 1, so the ListView recycles the two kinds of row
 * separately.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using PeltaVex.Core.Models;

namespace PeltaVex.Droid.Adapters
{
    public class PlanningWithChildrenAdapter : MvxAdapter
    {
        public PlanningWithChildrenAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context,
            bindingContext)
        {
        }

        public override int GetItemViewType(int position)
        {
            var item = GetRawItem(position);
            return item is Service ? 0 : 1;
        }

        public override int ViewTypeCount => 2;


        /// <summary>
        /// Service items use the group service layout and RaiServiceCode items use the group raios
        /// layout. Any other item keeps the template id that was passed in.
        /// </summary>
        protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            if (dataContext is Service)
            {
                templateId = Resource.Layout.row_service_group;
            }
            else if (dataContext is RaiServiceCode)
            {
                templateId = Resource.Layout.row_raios_group;
            }

            return base.GetBindableView(convertView, dataContext, parent, templateId);
        }
    }
}
