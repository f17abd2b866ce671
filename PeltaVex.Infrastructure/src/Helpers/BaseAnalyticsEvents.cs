/*
 * String constants naming analytics events, grouped by nested static classes for base navigation,
 * app lifecycle, dialogs, navigation and documentation view models, and another group. Being
 * const, each value is copied into calling code at compile time, so a changed value reaches
 * callers only once they are rebuilt. All values are lowercase snake case.
 */
namespace PeltaVex.Infrastructure.Helpers {

	public static class BaseAnalyticsEvents
    {
		// Base
	    public const string EVENT_GLOBAL_NAVIGATE = "global_navigate";
	    public const string EVENT_VIEW_MODEL_NAVIGATE = "view_model_navigate";
	    public const string EVENT_ROUTE_NAVIGATE = "route_navigate";
	    public const string EVENT_NAVIGATE_WITH_PARAMETER = "navigate_with_parameter";
	    public const string EVENT_VIEW_APPEARING = "view_appearing";
	    public const string EVENT_VIEW_DISAPPEARING = "view_disappearing";
	    public const string EVENT_LOGIN = "login";
	    public const string EVENT_LOGOUT = "logout";
	    public const string EVENT_ERROR = "error";
	    public const string EVENT_NOTIFICATION_RECEIVED = "notification_received";
	    public const string EVENT_NOTIFICATION_OPENED = "notification_opened";
        /// <summary>
        /// Covers API calls alongside the base navigation, login and error events above.
        /// </summary>
        public const string EVENT_API_CALL = "api_call";

	    /// <summary>
	    /// Lifecycle values all start with "app_", unlike the constant names' LIFECYCLE_EVENTS
	    /// prefix.
	    /// </summary>
	    public static class LifecycleEvents
	    {
		    public const string LIFECYCLE_EVENTS_CREATED = "app_created";
		    public const string LIFECYCLE_EVENTS_ACTIVATED = "app_activated";
		    public const string LIFECYCLE_EVENTS_DEACTIVATED = "app_deactivated";
		    public const string LIFECYCLE_EVENTS_STOPPED = "app_stopped";
		    public const string LIFECYCLE_EVENTS_RESUMED = "app_resumed";
		    public const string LIFECYCLE_EVENTS_DESTROYING = "app_destroying";
        }

		// DialogService
		public static class DialogServiceEvents
		{
			/// <summary>
			/// The dialog values all contain "mopup", including those for the popup constants.
			/// </summary>
			public const string DIALOG_SERVICE_SHOW_MOPUP = "dialog_service_show_mopup";
			public const string DIALOG_SERVICE_SHOW_POPUP_ASYNC = "dialog_service_show_mopup_async";
			public const string DIALOG_SERVICE_CLOSE_POPUP_ASYNC = "dialog_service_close_mopup_async";
		}

	    // NavigationViewModel Event
		public static class NavigationViewModelEvents
		{
			/// <summary>
			/// Navigation values keep the base_navigation prefix from their constant names.
			/// </summary>
			public const string BASE_NAVIGATION_OPEN_MESSENGER = "base_navigation_open_messenger";
			public const string BASE_NAVIGATION_SHOW_ADMIN_MENU = "base_navigation_show_admin_menu";
			public const string BASE_NAVIGATION_GO_BACK = "base_navigation_go_back";
			public const string BASE_NAVIGATION_CLOSE = "base_navigation_close";
		}

	    public static class BaseDocumentationViewModelEvents
	    {
			/// <summary>
			/// These values drop the long constant prefix, e.g.
			/// BASE_DOCUMENTATION_VIEW_MODEL_INITIALIZE_ASYNC is just "initialize_async".
			/// </summary>
			public const string BASE_DOCUMENTATION_VIEW_MODEL_INITIALIZE_ASYNC = "initialize_async";
			public const string BASE_DOCUMENTATION_VIEW_MODEL_INITIALIZE_PARAM_ASYNC = "initialize_param_async";
			public const string BASE_DOCUMENTATION_VIEW_MODEL_UPDATE_VALUES_AS_READ = "update_values_as_read";
			public const string BASE_DOCUMENTATION_VIEW_MODEL_SHOW_DATA_SAVING_POPUP = "show_data_saving_popup";
			public const string BASE_DOCUMENTATION_VIEW_MODEL_HIDE_CURRENT_POPUP = "hide_current_popup";
			public const string BASE_DOCUMENTATION_VIEW_MODEL_HANDLE_SYNC_RESULT = "handle_sync_result";
			public const string BASE_DOCUMENTATION_VIEW_MODEL_CLOSE_AFTER_SYNC = "close_after_sync";
			public const string BASE_DOCUMENTATION_VIEW_MODEL_HANDLE_UNAUTHORIZED_EXCEPTION = "handle_unauthorized_exception";
			public const string BASE_DOCUMENTATION_VIEW_MODEL_CHECK_SPINNER_LIST = "check_spinner_list";
			public const string BASE_DOCUMENTATION_VIEW_MODEL_ON_BACK_PRESSED = "on_back_pressed";
			public const string BASE_DOCUMENTATION_VIEW_MODEL_ON_BACK_ACTION = "on_back_action";
		}

		public static class RaiEvents
		{
			/// <summary>
			/// Values here copy the constant names in lowercase, such as "survey_switch_to_page".
			/// </summary>
			public const string SELECT_QUESTIONNAIRE = "select_questionnaire";
			public const string SELECT_ASSESSEMENT = "select_assessement";
			public const string SURVEY_SWITCH_TO_PAGE = "survey_switch_to_page";
			public const string SURVEY_ON_FINISH_PRESSED = "survey_on_finish_pressed";
		}
	}
}
