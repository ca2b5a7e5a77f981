/*
 * When Firebase refreshes the instance ID, this reads the current token and only writes it to the
 * debug log under the FirebaseService tag.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;

namespace Landevo.ClassActivity
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseService : FirebaseInstanceIdService
    {
        const string TAG = "FirebaseService";

        public override void OnTokenRefresh()
        {
            var token = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Token atual: " + token);
        }
    }
}
