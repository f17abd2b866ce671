/*
 * Holds translation lookup keys as string constants, grouped in nested abstract classes by screen
 * or message kind. Most keys are the group's IdPrefix plus a lowercase suffix, joined at compile
 * time, so "login_" + "version" becomes "login_version". Every member is const, so other
 * assemblies inline the values: changing a key means rebuilding them, and the strings must match
 * the table the keys are looked up in. The abstract modifier only prevents instantiation, since
 * nothing here has instance members.
 */
namespace PeltaVex.Core.Localisations
{
    public abstract class Text
    {
        /// <summary>
        /// Has no prefix and is upper case, unlike every other key here.
        /// </summary>
        public const string TranslationId = "ID";

        public abstract class Common
        {
            public const string IdPrefix = "common_";
            /// <summary>
            /// Key is the prefix plus the display title, so "common_TALLEVIO Mobile", spaces
            /// included; renaming the title changes the key.
            /// </summary>
            public const string Title = IdPrefix + "TALLEVIO Mobile";
        }

        public abstract class Login
        {
            public const string IdPrefix = "login_";
            public const string Version = IdPrefix + "version";
            public const string NoInput = IdPrefix + "noinput";
            public const string IdUnknown = IdPrefix + "idunknown";
        }

        public abstract class Home
        {
            public const string IdPrefix = "home_";
            public const string Logout = IdPrefix + "logout";
        }

        /// <summary>
        /// The prefix does not follow the class name AddService, so the keys read
        /// "addadditionalservices_cat1" and so on.
        /// </summary>
        public abstract class AddService
        {
            public const string IdPrefix = "addadditionalservices_";
            /// <summary>
            /// The categories map to the numbered suffixes cat1 to cat3, not to their names.
            /// </summary>
            public const string CategoryAll = IdPrefix + "cat1";
            public const string CategoryArticle = IdPrefix + "cat2";
            public const string CategoryService = IdPrefix + "cat3";
            /// <summary>
            /// The key suffix is "selectedcheckboxrequired", which does not follow the constant's
            /// own spelling.
            /// </summary>
            public const string AtLeastOneActivatedCheckboxRequared = IdPrefix + "selectedcheckboxrequired";
        }

        public abstract class AdminServices
        {
            public const string IdPrefix = "adminserviceslist_";
            /// <summary>
            /// Gives "adminserviceslist_title", a key apart from Dialog.Title and
            /// RaiServices.Title.
            /// </summary>
            public const string Title = IdPrefix + "title";
        }

        public abstract class VitalValues
        {
            public const string IdPrefix = "vitalvalues_";
            /// <summary>
            /// Gives "vitalvalues_noinput"; the wound group below spells its matching key with an
            /// underscore.
            /// </summary>
            public const string NoInput = IdPrefix + "noinput";
        }

        public abstract class WoundDocu
        {
            public const string IdPrefix = "wounddocu_";
            /// <summary>
            /// The two wound types are "wounddocu_woundtype_chronic" and
            /// "wounddocu_woundtype_acute", while WoundtypeText is just "wounddocu_woundtype".
            /// </summary>
            public const string ChronicWoundtype = IdPrefix + "woundtype_chronic";
            public const string AcuteWoundtype = IdPrefix + "woundtype_acute";
            /// <summary>
            /// The suffix is "no_input" with an underscore, whereas Login and VitalValues use
            /// "noinput".
            /// </summary>
            public const string NoInput = IdPrefix + "no_input";
            public const string LocalisationText = IdPrefix + "localisation";
            public const string WoundNumberText = IdPrefix + "woundnumber";
            public const string WoundtypeText = IdPrefix + "woundtype";
            public const string WoundartText = IdPrefix + "woundart";
            /// <summary>
            /// The name and the suffix differ: the key is "wounddocu_localisationlink".
            /// </summary>
            public const string LocalisationOverview = IdPrefix + "localisationlink";
            /// <summary>
            /// Gives "wounddocu_catch_phrase", with an underscore that the constant's name lacks.
            /// </summary>
            public const string Catchphrase = IdPrefix + "catch_phrase";
        }

        public abstract class Fallprotocol
        {
            /// <summary>
            /// With no access modifier this prefix is private, so outside code can read only the
            /// three composed keys and not the prefix. The same holds for Urinetest and
            /// ImportExport.
            /// </summary>
            const string IdPrefix = "fallprotocol_";
            public const string Fallsite = IdPrefix + "fallsite";
            public const string Fallart = IdPrefix + "fallart";
            public const string Fallcause = IdPrefix + "fallcause";
        }

        public abstract class Urinetest
        {
            const string IdPrefix = "urinetest_";
            /// <summary>
            /// The keys are "urinetest_lc", "urinetest_ph" and "urinetest_protein".
            /// </summary>
            public const string Lc = IdPrefix + "lc";
            public const string Ph = IdPrefix + "ph";
            public const string Protein = IdPrefix + "protein";
        }

        public abstract class ImportExport
        {
            const string IdPrefix = "importexport_";
            public const string Unit = IdPrefix + "unit";
            /// <summary>
            /// The names and suffixes differ: Import maps to "importexport_importhint" and Export
            /// to "importexport_exporthint".
            /// </summary>
            public const string Import = IdPrefix + "importhint";
            public const string Export = IdPrefix + "exporthint";
            public const string Bilanz = IdPrefix + "bilanz";
        }

        //------------------------ Dialogs
        public abstract class Dialog
        {
            public const string IdPrefix = "dialog_";
            /// <summary>
            /// The loading, checking and uploading texts are separate keys, each made of the prefix
            /// plus the lowercased constant name, e.g. "dialog_uploadingmessage".
            /// </summary>
            public const string LoadingTitle = IdPrefix + "loadingtitle";
            public const string LoadingMessage = IdPrefix + "loadingmessage";
            public const string ProgressMessage = IdPrefix + "progressmessage";
            public const string CheckingMessage = IdPrefix + "checkingmessage";
            public const string UpLoadingMessage = IdPrefix + "uploadingmessage";
            public const string ConfigTitle = IdPrefix + "configtitle";
            public const string ConfigMessage = IdPrefix + "configmessage";
            public const string ConfigFailure = IdPrefix + "configfailure";
            /// <summary>
            /// This is a different key from Toast.TimespanFailure, which gives
            /// "toast_timespanfailure". One suffix under two prefixes makes two separate keys.
            /// </summary>
            public const string TimespanFailure = IdPrefix + "timespanfailure";
            public const string CountFailure = IdPrefix + "countfailure";
            public const string AddProgressCategoryTitle = IdPrefix + "addprogresscategorytitle";
            public const string Done = IdPrefix + "done";
            public const string Ok = IdPrefix + "ok";
            public const string Cancel = IdPrefix + "cancel";
            /// <summary>
            /// Yes and No here are "dialog_yes" and "dialog_no", separate from the raiservice_ keys
            /// of the same names.
            /// </summary>
            public const string Yes = IdPrefix + "yes";
            public const string No = IdPrefix + "no";
            public const string OpDoneListTitle = IdPrefix + "opdonelisttitle";
            public const string OpDoneListPlanned = IdPrefix + "opdonelistplanned";
            public const string OpDoneListNow = IdPrefix + "opdonelistnow";
            public const string OpDoneListChoose = IdPrefix + "opdonelistchoose";
            /// <summary>
            /// The suffixes hold an inner underscore: "dialog_deleteservice_title" and
            /// "dialog_deleteservice_message".
            /// </summary>
            public const string DeleteServiceTitle = IdPrefix + "deleteservice_title";
            public const string DeleteServiceMessage = IdPrefix + "deleteservice_message";
            public const string AskForUploadTitle = IdPrefix + "askforuploadtitle";
            public const string AskForUploadMessage = IdPrefix + "askforuploadmessage";
            public const string NoFutureServiceAllowed = IdPrefix + "nofutureserviceallowed";
            public const string TimeoutMessage = IdPrefix + "timeoutmessage";
            public const string Title = IdPrefix + "title";
            public const string CompareDateMessage = IdPrefix + "comparedatemessage";
            public const string MidnightTitle = IdPrefix + "midnighttitle";
            public const string MidnightMessage = IdPrefix + "midnightmessage";
            public const string DaytimeFailureMessage = IdPrefix + "daytimefailuremessage";
            public const string DaytimeBlockedMessage = IdPrefix + "daytimeblockedmessage";
            /// <summary>
            /// The name and the suffix differ: BlankText gives "dialog_blank".
            /// </summary>
            public const string BlankText = IdPrefix + "blank";
            public const string BackdatedTitle = IdPrefix + "backdatedtitle";
            public const string BackdatedMessage = IdPrefix + "backdatedmessage";
            /// <summary>
            /// Each part is its own key, apart from BackdatedMessage itself.
            /// </summary>
            public const string BackdatedMessage_part1 = IdPrefix + "backdatedmessage_part1";
            public const string BackdatedMessage_part2 = IdPrefix + "backdatedmessage_part2";
            public const string MinimumLength = IdPrefix + "minimumlength";
            public const string Woundtypenotset = IdPrefix + "woundtypenotset";
            public const string WoundLocalisationNotSet = IdPrefix + "woundlocalisationnotset";
            public const string WoundHealingDateWrong = IdPrefix + "woundhealingdatewrong";
        }

        //------------------------ Toasts
        public abstract class Toast
        {
            public const string IdPrefix = "toast_";
            public const string NoInternetConnection = IdPrefix + "nointernetconnection";
            public const string CompanyUnknown = IdPrefix + "companyunknown";
            public const string StaffUnknown = IdPrefix + "staffunknown";
            public const string ConfigOk = IdPrefix + "configok";
            /// <summary>
            /// The suffix is spelled "uploadsuccessfull" with a double l, and the key must match
            /// that exact spelling.
            /// </summary>
            public const string UploadSuccessfull = IdPrefix + "uploadsuccessfull";
            public const string UploadNotSuccessfull = IdPrefix + "uploadnotsuccessfull";
            public const string ErrorWhileDownloading = IdPrefix + "errorwhiledownloading";
            public const string UnknownError = IdPrefix + "unknownerror";
            public const string LoginUnknown = IdPrefix + "loginunknown";
            public const string LoginUnknownPassword = IdPrefix + "loginunknownpassword";
            public const string AccesstokenExpired = IdPrefix + "accesstokenexpired";
            public const string NoNewDownloadFilesAvailable = IdPrefix + "nonewdownloadfilesavailable";
            public const string NoNewUploadFilesAvailable = IdPrefix + "nonewuploadfilesavailable";
            public const string NoInitialFileAvailable = IdPrefix + "noinitialfileavailable";
            public const string NoServerConnectionAvailable = IdPrefix + "noserverconnectionavailable";
            public const string NoLocalDatabaseAvailable = IdPrefix + "nolocaldatabaseavailable";
            public const string TimespanFailure = IdPrefix + "timespanfailure";
            public const string UnknownApiVersion = IdPrefix + "unknownapiversion";
            /// <summary>
            /// Unlike the other toast keys, this suffix keeps mixed case and gives
            /// "toast_confirmSyncTokenFailed". ServerError below likewise gives
            /// "toast_serverError".
            /// </summary>
            public const string ConfirmSyncTokenFailed = IdPrefix + "confirmSyncTokenFailed";
            public const string ServerError = IdPrefix + "serverError";
            public const string TimeOut = IdPrefix + "timeout";
            public const string Error = IdPrefix + "error";
        }

        //------------------------ Push
        public abstract class Push
        {
            public const string IdPrefix = "push_";
            /// <summary>
            /// Does not use the Push prefix: the key is the literal "home_new_messages", which
            /// falls under the Home group's "home_" prefix.
            /// </summary>
            public const string NewMessage = "home_new_messages";
        }

        //-------------------------RAI
        public abstract class RaiServices
        {
            /// <summary>
            /// Kept as a group of its own, so "raiservice_title" and "raiservice_message" are
            /// separate from the dialog_ keys.
            /// </summary>
            public const string IdPrefix = "raiservice_";
            public const string Title = IdPrefix + "title";
            public const string Message = IdPrefix + "message";
            public const string Yes = IdPrefix + "yes";
            public const string No = IdPrefix + "no";
        }

        //-------------------------Careplanning
        public abstract class Careplanning
        {
            public const string IdPrefix = "careplanning_";
            /// <summary>
            /// Gives "careplanning_stopitem"; AddWoundDocu.Stopitem uses the same suffix under its
            /// own prefix.
            /// </summary>
            public const string Stopitem = IdPrefix + "stopitem";
        }

        //-------------------------Medications
        public abstract class Medication
        {
            public const string IdPrefix = "medication_";
            /// <summary>
            /// The key is "medication_stopentry_dialog", not "medication_stopitem" as in
            /// Careplanning.
            /// </summary>
            public const string Stopitem = IdPrefix + "stopentry_dialog";
        }

        //-------------------------Addwounddocu

        public abstract class AddWoundDocu
        {
            public const string IdPrefix = "addwounddocu_";
            /// <summary>
            /// Written out in full rather than built from IdPrefix, although it starts with the
            /// same "addwounddocu_". Changing IdPrefix would not change this key.
            /// </summary>
            public const string DurationFormat = "addwounddocu_woundduration_current_format";
            public const string Stopitem = IdPrefix + "stopitem";
            public const string Copyitem = IdPrefix + "copyitem";
        }
    }

}
