/*
 * An MvxAdapter whose items are ServiceWithChildrenWrap objects, with a box layout chosen from
 * each wrapper's inner Item. The view type comes from testing the raw item itself for Service,
 * which gives 0, and anything else gives 1.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using PeltaVex.Core.Models;

namespace PeltaVex.Droid.Adapters
{
    public class ServiceWithChildrenAdapter : MvxAdapter
    {
        public ServiceWithChildrenAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context,
            bindingContext)
        {
        }

        public override int GetItemViewType(int position)
        {
            var item = GetRawItem(position);
            return item is Service ? 0 : 1;
        }

        public override int ViewTypeCount => 2;


        protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            // This cast throws InvalidCastException if an item is not a ServiceWithChildrenWrap.
            var data = (ServiceWithChildrenWrap)dataContext;
            // Service items use the service box layout and RaiServiceCode items use the raios box
            // layout. Any other inner item keeps the template id that was passed in.
            if (data.Item is Service)
            {
                templateId = Resource.Layout.row_service_box;
            }
            else if (data.Item is RaiServiceCode)
            {
                templateId = Resource.Layout.row_raios_box;
            }

            return base.GetBindableView(convertView, dataContext, parent, templateId);
        }
    }
}
