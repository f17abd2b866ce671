/*
 * An Android service that receives Firebase instance ID token refreshes. Each new token overwrites
 * fbtoken.txt in the app data folder, so the file holds only the latest token.
 */
using System;
using System.IO;
using Android.App;
using Firebase.Iid;

namespace PeltaVex.Droid.Services
{

[Service]
[IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
public class TallevioFirebaseIIDService : FirebaseInstanceIdService
{
public override void OnTokenRefresh()
{
base.OnTokenRefresh();

    var refreshedToken = FirebaseInstanceId.Instance.Token;
    UpdateRegistrationToken(refreshedToken);
}

public override void OnCreate()
{
    base.OnCreate();
}

private void UpdateRegistrationToken(string token)
{
    var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "fbtoken.txt");
    File.WriteAllText(path, token);
}
}
}
