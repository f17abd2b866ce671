/*
 * Shows the current client's biography and whether it may be edited, refreshing when a
 * BiographyChangedMessage arrives. Initialize reads the edit permission once, subscribes through
 * SubscribeSingle with a static token, and then loads the biography. EditBiography navigates to
 * the biography edit view model.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    public class BiographyDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Static, so this one token is shared by every instance of this view model and is passed
        /// by ref to SubscribeSingle.
        /// </summary>
        static MvxSubscriptionToken _mvxSubscription;

        public BiographyDetailsViewModel(IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            CanEditBiography = ProvideDataServiceInstance.CanEditBiography();

            SubscribeSingle<BiographyChangedMessage>(m =>
            {
                Update();
            }, ref _mvxSubscription);

            Update();
        }

        void Update()
        {
            var biography = ProvideDataServiceInstance.GetBiographyByClientId();
            // A null result from the data service sets HasBiography to false and clears Biography.
            HasBiography = biography != null;
            Biography = biography;
        }

        public bool CanEditBiography { get; private set; }

        bool hasBiography;
        public bool HasBiography
        {
            get => hasBiography;
            private set => SetProperty(ref hasBiography, value);
        }

        Biography _biography;
        public Biography Biography
        {
            get => _biography;
            set
            {
                _biography = value;
                RaisePropertyChanged(() => Biography);
            }
        }

        public void EditBiography()
        {
            NavigationService.Navigate<BiographyEditDetailsViewModel>();
        }
    }
}
