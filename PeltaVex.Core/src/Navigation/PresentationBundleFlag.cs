using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace PeltaVex.Core.Navigation {
    public static class PresentationBundleFlag {
        /// <summary>
        ///     The key used when competing the bundle.
        /// </summary>
        public const string Key = "PresentationFlag";

        /// <summary>
        ///     The default presentation mode.
        /// </summary>
        public const string DefaultPresentation = "";

        public const string ClearTask = "__NEW_TASK__";

        public const string ClearTop = "__CLEAR_TOP__";

        /// <summary>
        ///     Generates a bindle wit the required flag.
        /// </summary>
        public static IMvxBundle BundleWithFlag(string flag) {
            // The bundle holds exactly one entry, stored under Key. Passing DefaultPresentation
            // stores an empty string as the value.
            return new MvxBundle(new Dictionary<string, string> {{Key, flag}});
        }
    }
}
