/*
 * Configures the MvvmCross application at startup. It registers a localisation text provider,
 * clears every file-cache entry, registers service implementations by naming convention, and sets
 * the first view model. Localisation runs first so the text provider is in the IoC container
 * before other code resolves it.
 */
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.MvvmCross.Plugins.Localisation.Config;
using Microsoft.Extensions.Logging;
using MonkeyCache.FileStore;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.ViewModels;
using PeltaVex.Core.Services;
using PeltaVex.Core.ViewModels;
using System;

namespace PeltaVex.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            InitializeLocalisation();

            //reset all caches at start
            Barrel.ApplicationId = "de.PeltaVex"; 
            Barrel.Current.EmptyAll();

            // Each creatable type whose name ends in "Service" is registered under its interfaces,
            // built on first resolve and then shared.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            RegisterAppStart<InitializationViewModel>();
        }

        private void InitializeLocalisation()
        {
            // An ILogger for the builder must already be registered in the container before
            // Initialize runs.
            var builder = new TextProviderBuilder(Mvx.IoCProvider.Resolve<ILogger<TextProviderBuilder>>());
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProviderBuilder>(builder);
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(builder.TextProvider);
        }
    }
}
