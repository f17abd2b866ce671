// English UI texts of PeltaVex, one static property per key used in the app and its core.
// Keys keep the old prefix_suffix naming (see Localisations/Text.cs); static properties so
// that both C# (AppResources.login_version) and XAML ({x:Static res:AppResources.login_version}) can read them.
// Labels carry no trailing colon; callers add it (StringFormat='{0}:').

namespace PeltaVex.Core.Localization;

/// <summary>
/// Each member is a get-only static property whose expression body returns a fixed English literal.
/// There is no backing field, no resource lookup and no culture switch, so a key always reads the
/// same text. A key exists only as a property here, so adding a key means adding a property. A
/// misspelled key in C# or in an x:Static markup is an error rather than an empty label.
/// </summary>
public static class AppResources
{
    // (no prefix)
    public static string FallProtocolErrorNoPermissionForEdit => "You are not allowed to edit this fall protocol.";
    /// <summary>
    /// These keys use PascalCase instead of the prefix_suffix form; code and XAML refer to them by
    /// these exact names, so renaming one to match the rest breaks every reference.
    /// </summary>
    public static string FallProtocolLabelFallartComment => "Comment on type of fall";
    public static string FallProtocolLabelFallsiteComment => "Comment on place of fall";
    /// <summary>
    /// Signature is a bare label; the prompts around signing are the signature_ keys further down.
    /// </summary>
    public static string Signature => "Signature";
    public static string WoundDocumentation => "Wound documentation";

    // access_
    public static string access_documentation_catch_phrase => "Access documentation";

    // add_
    public static string add_commenthint => "Comment";

    // addadditionalservices_
    public static string addadditionalservices_cat1 => "All";
    /// <summary>
    /// The category keys are numbered cat1 to cat3 and hold All, Articles and Services in that
    /// order; references use the numbered names, so rewording a text leaves every reference valid.
    /// </summary>
    public static string addadditionalservices_cat2 => "Articles";
    public static string addadditionalservices_cat3 => "Services";
    public static string addadditionalservices_searchhint => "Search services";
    /// <summary>
    /// Asks for at least one code; the number one appears only in the text, and nothing in this
    /// class enforces it.
    /// </summary>
    public static string addadditionalservices_selectedcheckboxrequired => "Please select at least one code.";
    public static string addadditionalservices_title => "Add services";

    // addimportexport_
    public static string addimportexport_currentneeds => "Current needs";
    /// <summary>
    /// The intake and output amount labels carry no unit; millilitres come from importexport_unit,
    /// so a unit change is made there and not in these texts.
    /// </summary>
    public static string addimportexport_export => "Output amount";
    public static string addimportexport_exporttype => "Type of output";
    public static string addimportexport_import => "Intake amount";
    public static string addimportexport_importtype => "Type of intake";

    // addpainprotocol_
    public static string addpainprotocol_medication => "Medication";
    public static string addpainprotocol_resmedication => "Reserve medication";

    // addprogress_
    public static string addprogress_date => "Date";
    public static string addprogress_time => "Time";

    // addprogressbricks_
    public static string addprogressbricks_textarea => "Enter report text";
    public static string addprogressbricks_title => "Progress report";

    // addurinetest_
    public static string addurinetest_date => "Date and time";

    // addvitalvalues_
    public static string addvitalvalues_bloodpressure_unit => "mmHg";
    /// <summary>
    /// Units are plain display text; nothing in this class converts a value, so changing mg/dl or
    /// kg here alters only the label beside the number, never the number itself.
    /// </summary>
    public static string addvitalvalues_bloodsugar_unit => "mg/dl";
    public static string addvitalvalues_comment_low => "Comment";
    public static string addvitalvalues_pulse_unit => "bpm";
    /// <summary>
    /// The degree sign is not ASCII; the file has to stay in an encoding such as UTF-8 that holds
    /// it, or the label shows a replacement character.
    /// </summary>
    public static string addvitalvalues_temperature_unit => "°C";
    public static string addvitalvalues_weight_unit => "kg";

    // addwounddocu_
    public static string addwounddocu_area => "Area";
    public static string addwounddocu_bandage => "Bandage fixation";
    public static string addwounddocu_bodymap => "Body map";
    public static string addwounddocu_classification => "Classification";
    /// <summary>
    /// Worded as a yes or no question, like addwounddocu_stopitem below; it makes sense only when
    /// the dialog offers answers such as dialog_yes and dialog_no.
    /// </summary>
    public static string addwounddocu_copyitem => "Document this wound again, starting from a copy of this entry?";
    public static string addwounddocu_depth => "Depth";
    public static string addwounddocu_document => "Document";
    public static string addwounddocu_exsudat => "Exudate";
    public static string addwounddocu_exsudation => "Exudation";
    public static string addwounddocu_exudateamount => "Amount of exudate";
    public static string addwounddocu_healed_status => "Healing status";
    public static string addwounddocu_healed_status_empty => "";
    public static string addwounddocu_healed_status_endoftreatment => "End of treatment";
    public static string addwounddocu_healed_status_healed => "Healed";
    /// <summary>
    /// The pattern dd.MM.yyyy HH:mm (day, month, four-digit year, then a 24-hour time) is part of
    /// the label text, and dialog_woundhealingdatewrong repeats it. Both texts have to change
    /// together with whatever format the healing date is read in.
    /// </summary>
    public static string addwounddocu_healingdate => "Healing date (dd.MM.yyyy HH:mm)";
    /// <summary>
    /// Same words as addprogressbricks_title and clientdata_progress; each key is its own literal,
    /// so a rewording has to be made in all three.
    /// </summary>
    public static string addwounddocu_make_document => "Progress report";
    public static string addwounddocu_nutritionalcounseling => "Nutritional counselling";
    public static string addwounddocu_origin => "Origin";
    public static string addwounddocu_origincomment => "Comment on origin";
    public static string addwounddocu_others => "Other";
    public static string addwounddocu_painscale => "Pain scale";
    public static string addwounddocu_painvalue => "Pain value";
    public static string addwounddocu_periwound => "Wound surroundings";
    public static string addwounddocu_showprogresses => "Show progress reports";
    public static string addwounddocu_skinprotection => "Skin protection";
    public static string addwounddocu_stadium => "Stage";
    public static string addwounddocu_stopitem => "End the treatment of this wound?";
    public static string addwounddocu_vacuum => "Vacuum sealing";
    public static string addwounddocu_woundarea => "Wound bed";
    public static string addwounddocu_woundcleaning => "Wound cleaning";
    public static string addwounddocu_wounddressing => "Wound dressing";
    public static string addwounddocu_woundedge => "Wound edge";
    public static string addwounddocu_woundfiller => "Wound filler";
    public static string addwounddocu_woundmoistening => "Wound moistening";
    public static string addwounddocu_woundodor => "Wound odour";

    // adminserviceslist_
    public static string adminserviceslist_title => "Administrative services";

    // back_
    public static string back_popup_message => "Leave without saving? Your entries will be lost.";
    /// <summary>
    /// The title and message of one leave dialog; the message warns that entries are lost, so it
    /// fits only where leaving really discards input.
    /// </summary>
    public static string back_popup_title => "Leave";

    // careplanning_
    public static string careplanning_newitems => "New entries";
    /// <summary>
    /// Counterpart of careplanning_newitems: the two headings split the entries into new and
    /// already read, so rewording one should keep them opposite.
    /// </summary>
    public static string careplanning_olditems => "Read entries";
    public static string careplanning_stopitem => "Stop this entry?";
    public static string careplanning_title => "Care planning";

    // careplanningdetails_
    public static string careplanningdetails_coregoal => "Goal";
    public static string careplanningdetails_coreproblem => "Core problem";
    public static string careplanningdetails_finalevaluation => "Final evaluation";
    public static string careplanningdetails_interventionplanning => "Planned interventions";
    public static string careplanningdetails_operationby => "Carried out by";
    public static string careplanningdetails_operationday => "Assignment days";
    public static string careplanningdetails_serviceplanning => "Planned services";
    public static string careplanningdetails_title => "Care planning entry";

    // clientdata_
    public static string clientdata_additionalservices => "Additional services";
    public static string clientdata_caredocumentation => "Care documentation";
    public static string clientdata_documents => "Documents";
    public static string clientdata_progress => "Progress report";

    // clientlist_
    public static string clientlist_search => "Search";
    public static string clientlist_title => "Clients";

    // common_
    public static string common_title => "PeltaVex";

    // dialog_
    public static string dialog_addprogresscategorytitle => "Category";
    public static string dialog_backdatedmessage => "This service cannot be recorded for an earlier day.";
    /// <summary>
    /// part1 and part2 make one sentence only with an hour count between them; for example, part1,
    /// 24, part2 reads "Services can only be recorded up to 24 hours in the past.", while the
    /// fuller dialog_backdatedmessage above stands alone.
    /// </summary>
    public static string dialog_backdatedmessage_part1 => "Services can only be recorded up to";
    public static string dialog_backdatedmessage_part2 => "hours in the past.";
    public static string dialog_backdatedtitle => "Backdated entry";
    public static string dialog_cancel => "Cancel";
    public static string dialog_comparedatemessage => "The selected date is not today. Record the service for today instead?";
    public static string dialog_counttext => "Count";
    public static string dialog_current_password => "Current password";
    public static string dialog_datestart => "Start date";
    public static string dialog_daytimeblockedmessage => "Services of this day can no longer be recorded.";
    public static string dialog_deleteservice_message => "Do you want to delete this service?";
    public static string dialog_deleteservice_title => "Delete service";
    public static string dialog_deletesignature_message => "Do you want to delete the signature?";
    public static string dialog_deletesignature_title => "Delete signature";
    public static string dialog_done => "Done";
    public static string dialog_loading => "Loading...";
    /// <summary>
    /// Meets an end time before the start time by offering a crossing past midnight, while
    /// toast_timespanfailure rejects the same order outright; the two texts belong to different
    /// handling and should not be merged.
    /// </summary>
    public static string dialog_midnightmessage => "The end time is before the start time. Does the service end after midnight?";
    public static string dialog_midnighttitle => "After midnight";
    /// <summary>
    /// The minimum of 10 is written into the text and read from no setting; if the required length
    /// changes, this literal has to be edited as well.
    /// </summary>
    public static string dialog_minimumlength => "Please enter at least 10 characters.";
    public static string dialog_new_password => "New password";
    public static string dialog_no => "No";
    /// <summary>
    /// Future times have two texts: this one refuses the entry, while toast_featureTime reports
    /// that the time was set to now.
    /// </summary>
    public static string dialog_nofutureserviceallowed => "Services in the future cannot be recorded.";
    public static string dialog_ok => "OK";
    /// <summary>
    /// The dialog_timespan_ keys label one working time dialog: title, date, start, end, now,
    /// duration, and distance with its km unit.
    /// </summary>
    public static string dialog_timespan_date => "Date";
    public static string dialog_timespan_distance => "Distance";
    public static string dialog_timespan_distance_unit => "km";
    public static string dialog_timespan_duration => "Duration";
    public static string dialog_timespan_end => "End";
    public static string dialog_timespan_now => "Now";
    public static string dialog_timespan_start => "Start";
    public static string dialog_timespan_title => "Working time";
    public static string dialog_title => "Notice";
    public static string dialog_today => "Today";
    /// <summary>
    /// Repeats the dd.MM.yyyy HH:mm pattern of addwounddocu_healingdate; keep both in step.
    /// </summary>
    public static string dialog_woundhealingdatewrong => "The healing date is not valid (dd.MM.yyyy HH:mm).";
    /// <summary>
    /// The two wound messages name fields that must be chosen; the texts only report this, and the
    /// check lies outside this class.
    /// </summary>
    public static string dialog_woundlocalisationnotset => "Please choose the wound's location.";
    public static string dialog_woundtypenotset => "Please choose the wound type.";
    public static string dialog_yes => "Yes";

    // empty_
    public static string empty_list => "No entries";

    // fallprotocol_
    public static string fallprotocol_aid => "Aid";
    /// <summary>
    /// The fallprotocol_ keys label the fall protocol form; the comment labels for place and type
    /// of fall are the PascalCase keys at the top.
    /// </summary>
    public static string fallprotocol_fallart => "Type of fall";
    public static string fallprotocol_fallcause => "Cause of fall";
    public static string fallprotocol_fallsite => "Place of fall";
    public static string fallprotocol_falltime => "Time of the fall";
    public static string fallprotocol_footwear => "Footwear";
    public static string fallprotocol_injurysite => "Injury site";
    public static string fallprotocol_injurytype => "Type of injury";
    public static string fallprotocol_precautions => "Precautions";
    public static string fallprotocol_relativesinformed => "Relatives informed";
    public static string fallprotocol_save => "Save";
    public static string fallprotocol_situationafter => "Situation after the fall";
    public static string fallprotocol_title => "Fall protocol";
    public static string fallprotocol_witnesses => "Witnesses";

    // feature_
    public static string feature_not_implemented => "This feature is not available yet.";

    // home_
    public static string home_doneservices => "Completed services";
    public static string home_logout => "Log out";
    public static string home_messages => "Messages";
    /// <summary>
    /// A full sentence, not a heading like home_messages, so it suits a notice rather than a label.
    /// </summary>
    public static string home_new_messages => "You have new messages.";
    public static string home_operationalplan => "Operations plan";

    // importexport_
    public static string importexport_additem => "Fluid balance entry";
    /// <summary>
    /// The balance heading carries no unit; ml comes from importexport_unit below.
    /// </summary>
    public static string importexport_bilanz => "Balance";
    public static string importexport_currentneedshint => "Fluid requirement";
    public static string importexport_exportcommenthint => "Comment on output";
    public static string importexport_exporthint => "Output";
    public static string importexport_importcommenthint => "Comment on intake";
    public static string importexport_importhint => "Intake";
    public static string importexport_title => "Fluid balance";
    public static string importexport_unit => "ml";

    // licenses_
    public static string licenses_exceeded_message => "All licences of your organisation are in use. Please contact your administrator.";
    public static string licenses_exceeded_title => "Licence limit reached";

    // login_
    public static string login_admin_password_message => "Enter the password of the admin menu.";
    public static string login_admin_password_title => "Admin menu";
    /// <summary>
    /// The admin menu texts are a title, a prompt and a rejection; the password itself is not held
    /// in this class.
    /// </summary>
    public static string login_admin_password_wrong => "Wrong admin password.";
    public static string login_company_id_required => "Please enter the company ID.";
    public static string login_companyid_hint => "Company ID";
    public static string login_password_hint => "Password";
    public static string login_password_required => "Please enter the password.";
    public static string login_userid_hint => "User name";
    public static string login_username_required => "Please enter the user name.";
    /// <summary>
    /// The version number itself is not in this class; this is only the word placed before it.
    /// </summary>
    public static string login_version => "Version";

    // mainsettings_
    public static string mainsettings_message => "Add";
    /// <summary>
    /// Pairs with dialog_current_password: it reports that the value typed as the current password
    /// did not match.
    /// </summary>
    public static string mainsettings_reset_invalid_password => "The current password is incorrect.";

    // medication_
    public static string medication_all => "All";
    public static string medication_begin => "Start";
    /// <summary>
    /// Copy and stop names one action made of two steps; medication_stopentry and
    /// medication_stopentry_dialog cover stopping alone.
    /// </summary>
    public static string medication_copyentry => "Copy and stop";
    public static string medication_evening_uc => "Evening";
    /// <summary>
    /// The weekday abbreviations are three letters each, and the keys run alphabetically, so this
    /// class gives no weekday order; any display order comes from where the keys are used.
    /// </summary>
    public static string medication_friday => "Fri";
    public static string medication_info => "Info";
    public static string medication_midday_uc => "Midday";
    public static string medication_modify => "Edit";
    public static string medication_monday => "Mon";
    public static string medication_morning_uc => "Morning";
    public static string medication_night_uc => "Night";
    public static string medication_saturday => "Sat";
    public static string medication_serving => "Administration";
    public static string medication_stop => "End";
    public static string medication_stopentry => "Stop";
    public static string medication_stopentry_dialog => "Stop this medication?";
    public static string medication_sunday => "Sun";
    public static string medication_thursday => "Thu";
    public static string medication_tuesday => "Tue";
    public static string medication_type_of_use => "Method of use";
    public static string medication_wednesday => "Wed";
    public static string medication_weekdays_lower => "Weekdays";

    // painprotocol_
    public static string painprotocol_item1 => "Kind of pain";
    public static string painprotocol_item2 => "Character of the pain";
    public static string painprotocol_item3 => "Location of the pain";
    public static string painprotocol_title => "Pain protocol";

    // password_
    public static string password_complexity_message => "The password must contain a digit, a lower-case and an upper-case letter.";
    /// <summary>
    /// Each password_ message states one rule, including the minimum of 6; the checks are not in
    /// this class, so a changed rule needs its text changed too.
    /// </summary>
    public static string password_different_from_last_message => "The new password must differ from the current one.";
    public static string password_min_length_message => "The password must be at least 6 characters long.";
    public static string password_no_name_message => "The password must not contain your name.";

    // permission_
    public static string permission_error_dialog_close => "Close";
    /// <summary>
    /// Tells the user to grant access in the device settings; Close is the only button text this
    /// class gives it.
    /// </summary>
    public static string permission_error_dialog_error_text => "Permission denied. Please allow access in the device settings.";

    // progress_
    public static string progress_addtitle => "Progress reports";
    public static string progress_attachments => "Attachments";
    public static string progress_category => "Category";
    /// <summary>
    /// Same text as wounddocu_woundnumber; the keys are separate, so editing one leaves the other
    /// as it was.
    /// </summary>
    public static string progress_woundnumber => "Wound no.";

    // progressphotos_
    public static string progressphotos_pictures_title => "Pictures to download";

    // selectfile_
    public static string selectfile_popup_addfile => "Choose file";
    public static string selectfile_popup_addphoto => "Take photo";
    public static string selectfile_popup_addpicture => "Choose picture";
    // raiservice_
    public static string raiservice_message => "Do you want to remove this code from the service?";
    /// <summary>
    /// raiservice_yes and raiservice_no repeat dialog_yes and dialog_no word for word but are
    /// separate keys, so the code removal dialog can be reworded on its own.
    /// </summary>
    public static string raiservice_no => "No";
    public static string raiservice_title => "Remove code";
    public static string raiservice_yes => "Yes";

    // signature_
    public static string signature_pad_cancel => "Cancel";
    public static string signature_pad_clear => "Clear";
    /// <summary>
    /// Asks for a signature before saving; the pad's own buttons are the two keys above.
    /// </summary>
    public static string signature_required_message => "Please sign before saving.";

    // toast_
    public static string toast_accesstokenexpired => "Your login has expired. Please log in again.";
    public static string toast_attachment_size_is_too_big => "The attachment is too large.";
    public static string toast_companyunknown => "The company ID is unknown.";
    public static string toast_error => "An error occurred.";
    public static string toast_error_openappintentfailed => "No app on this device can open this file.";
    public static string toast_errorwhiledownloading => "The data could not be downloaded.";
    /// <summary>
    /// The text says the time was set to now; this class only holds words, so the message is true
    /// only while the code showing it actually makes that change.
    /// </summary>
    public static string toast_featureTime => "Times in the future are not allowed. The time was set to now.";
    public static string toast_loginunknownpassword => "Unknown user or wrong password.";
    /// <summary>
    /// This text and toast_noserverconnectionavailable keep two cases apart: one for a missing
    /// network, the other for a server that cannot be reached.
    /// </summary>
    public static string toast_nointernetconnection => "No internet connection.";
    public static string toast_noserverconnectionavailable => "The server cannot be reached.";
    public static string toast_serverError => "The server reported an error. Please try again later.";
    public static string toast_staffunknown => "The personnel number is unknown.";
    public static string toast_timeout => "The server did not answer in time.";
    public static string toast_timespanfailure => "The end time must be after the start time.";
    /// <summary>
    /// toast_error and toast_unknownerror are two general error texts with nearly the same words,
    /// kept under different keys.
    /// </summary>
    public static string toast_unknownerror => "An unknown error occurred.";

    // urinetest_
    public static string urinetest_bilirubin => "Bilirubin";
    public static string urinetest_blood => "Blood";
    public static string urinetest_expert => "Tested by";
    public static string urinetest_glucose => "Glucose";
    public static string urinetest_hemoglobin => "Hemoglobin";
    public static string urinetest_ketone => "Ketones";
    public static string urinetest_lc => "Leukocytes";
    public static string urinetest_nitrit => "Nitrite";
    /// <summary>
    /// pH keeps its conventional casing, a lower-case p and an upper-case H.
    /// </summary>
    public static string urinetest_ph => "pH";
    public static string urinetest_protein => "Protein";
    /// <summary>
    /// Plural, unlike most other _title keys such as painprotocol_title.
    /// </summary>
    public static string urinetest_title => "Urine tests";
    public static string urinetest_urobilinogen => "Urobilinogen";

    // vitalvalues_
    public static string vitalvalues_bloodpressure => "Blood pressure";
    public static string vitalvalues_bloodsugar => "Blood sugar";
    public static string vitalvalues_bowelmovement_list => "Bowel movement";
    public static string vitalvalues_pain_intensity => "Pain intensity";
    public static string vitalvalues_pulse => "Pulse";
    public static string vitalvalues_temperature => "Temperature";
    public static string vitalvalues_title => "Vital values";
    public static string vitalvalues_weight => "Weight";

    // wounddocu_
    public static string wounddocu_catch_phrase => "Wound documentation";
    public static string wounddocu_localization => "Location";
    /// <summary>
    /// Same wording as wounddocu_catch_phrase and WoundDocumentation; these are three independent
    /// literals, so a rewording needs all three.
    /// </summary>
    public static string wounddocu_title => "Wound documentation";
    public static string wounddocu_woundart => "Kind of wound";
    public static string wounddocu_woundnumber => "Wound no.";
    public static string wounddocu_woundtype => "Wound type";
    /// <summary>
    /// The two wound type values are lower-case, unlike the labels around them; capitalising them
    /// changes their text wherever they are shown.
    /// </summary>
    public static string wounddocu_woundtype_acute => "acute";
    public static string wounddocu_woundtype_chronic => "chronic";
}
