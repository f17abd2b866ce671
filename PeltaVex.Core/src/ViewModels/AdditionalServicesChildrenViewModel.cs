/*
 * Gives a view model a typed navigation parameter that survives state loss. MvvmCross passes the
 * parameter to Prepare, SaveStateToBundle stores it as JSON under the property's name, and
 * ReloadFromBundle deserializes it and calls Prepare again. Overrides of Prepare therefore run
 * both on first navigation and on restore.
 */
using MvvmCross.Core;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    public abstract class AdditionalServicesChildrenViewModel<TParameter> : AdditionalServicesChildrenViewModel, IMvxViewModel<TParameter>
    {
        protected AdditionalServicesChildrenViewModel(
            ISettingsService settingsService, 
            IProcessDataService processDataService, 
            IDialogService dialogService,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(settingsService, processDataService, dialogService, provideDataService, tallevioCrashlyticsService)
        {
        }

        public TParameter Parameter { get; protected set; }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            // A null Parameter is stored as the text "null", which reload does not skip and which
            // deserializes back to the default value.
            bundle.Data.Add(nameof(Parameter), JsonConvert.SerializeObject(Parameter));
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            string parameterJSON = null;
            // With no bundle data or no entry, parameterJSON stays null, Prepare is skipped and
            // Parameter keeps its default.
            state.SafeGetData()?.TryGetValue(nameof(Parameter), out parameterJSON);
            if (parameterJSON != null)
            {
                var parameter = JsonConvert.DeserializeObject<TParameter>(parameterJSON);
                Prepare(parameter);
            }
        }

        public virtual void Prepare(TParameter parameter)
        {
            Parameter = parameter;
        }
    }
}
