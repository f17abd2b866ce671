/*
 * Opens a document in another app. It writes the document's bytes to a temp file in an app folder.
 * It then sends an ACTION_VIEW chooser whose content URI comes from a FileProvider and carries a
 * read grant. The base Documents folder is app-specific external storage on KitKat and later, and
 * shared external storage before that. If no app can handle the file, the error is logged and a
 * toast is shown.
 */
using System;
using System.IO;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using Prinonor.Common.Debugging;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android;
using PeltaVex.Core.Models;
using PeltaVex.Droid.Controls;
using Prinonor.MvvmCross.Plugins.Localisation;
using PeltaVex.Core.Services;
using Android.OS;
using Java.IO;
using File = Java.IO.File;

namespace PeltaVex.Droid.Services
{

public class OpenDocumentService : IOpenDocumentService
{
private IMvxLanguageBinder _textSource;
/// <summary>
/// Resolved on every access, so it always refers to the activity currently on top.
/// </summary>
private static Context Context => Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

/// <summary>
/// Created on first access and reused afterwards.
/// </summary>
public IMvxLanguageBinder TextSource => _textSource ?? (_textSource = new EventedLanguageBinder("Prinonor", "Translations"));

public void OpenWithExternalApp(Document doc)
{
File cachePath = Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat
    ? new File(Context.GetExternalFilesDir(null)?.AbsolutePath, Android.OS.Environment.DirectoryDocuments)
    : new File(Android.OS.Environment.ExternalStorageDirectory?.ToString() + "/" + Android.OS.Environment.DirectoryDocuments);

var isPresent = true;
if (!cachePath.Exists())
{
    isPresent = cachePath.Mkdir();
}

// If the base folder cannot be created, the method returns without logging or telling the user.
if (!isPresent)
{
    return;
}

var dir = new File(cachePath.AbsolutePath, "tallevioFiles");

// Clears earlier temp files, so only the document opened last remains in the folder.
if (dir.Exists() && dir.IsDirectory)
{
    var content = dir.List();
    foreach (var item in content)
    {
        new File(dir, item).Delete();
    }
}

// Mkdirs also returns false when the folder already exists, which is the case after the clearing
// above.
if (!dir.Mkdirs())
{
    Logger.Log("Directory not created");
}

var extension = Path.GetExtension(doc.Name);
// CreateTempFile needs a prefix of at least three characters, so "a.pdf" gives prefix "a__" and
// suffix ".pdf".
var tmpFile = File.CreateTempFile(Path.GetFileNameWithoutExtension(doc.Name).PadRight(3, '_'), extension, dir);
new FileOutputStream(tmpFile).Write(doc.DocumentBytes);

var myMime = MimeTypeMap.Singleton;
var newIntent = new Intent(Intent.ActionView);
// Removes the dot for the MIME lookup, turning ".pdf" into "pdf". A null or empty extension is
// passed on unchanged.
var mimeType = myMime.GetMimeTypeFromExtension(string.IsNullOrEmpty(extension) ? extension : extension.Substring(1));

//Android N+
//from: https://stackoverflow.com/a/44294761
//Https://stackoverflow.com/questions/43536118/exposed-beyond-app-through-clipdata-item-geturi
newIntent.SetDataAndType(Android.Net.Uri.FromFile(tmpFile), mimeType);
newIntent.SetFlags(ActivityFlags.NewTask);
// The authority must match a FileProvider declared by the app. Otherwise GetUriForFile throws
// before the chooser opens.
var apkUri = FileProvider.GetUriForFile(Context, Context.ApplicationContext.PackageName + ".provider", tmpFile);
newIntent.SetDataAndType(apkUri, mimeType);
newIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

try
{
    Context.StartActivity(Intent.CreateChooser(newIntent, TextSource.GetText("dialog_file_open")));
}
catch (ActivityNotFoundException e)
{
    Logger.Log("OpenDocumentService: " + e.Message, Severity.Warning);
    Toast.MakeText(Context, "No handler for this type of file.", ToastLength.Long).Show();
}
catch (Java.Lang.Exception e)
{
    Logger.Log("OpenDocumentService: " + e.Message, Severity.Warning);
    Toast.MakeText(Context, "No handler for this type of file.", ToastLength.Long).Show();
}
}
}
}
