/*
 * Adds a typed navigation parameter to the base view model and keeps it across state save and
 * restore by storing it as JSON in the bundle under a fixed key. On reload, the JSON is
 * deserialized and passed back through Prepare, so any override of Prepare runs again with the
 * restored value.
 */
using MvvmCross.Core;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    public class BaseViewModel<TParameter> : BaseViewModel
        , IMvxViewModel<TParameter>
    {
        const string PARAMETER_KEY = "PARAMETER_KEY";

        public TParameter Parameter { get; protected set; }

        public BaseViewModel(IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            bundle.Data.Add(PARAMETER_KEY, JsonConvert.SerializeObject(Parameter));
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            var bundle = string.Empty; 
            // SafeGetData may yield null; then the lookup is skipped, bundle stays empty, and
            // Prepare is not called.
            state.SafeGetData()?.TryGetValue(PARAMETER_KEY,out bundle);
            if(!string.IsNullOrEmpty(bundle))
            {
                var parameter = JsonConvert.DeserializeObject<TParameter>(bundle);
                Prepare(parameter);
            }
        }

        public virtual void Prepare(TParameter parameter)
        {
            this.Parameter = parameter;
        }
    }
}
