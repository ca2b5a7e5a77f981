using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Messaging;

namespace Landevo.ClassActivity
{
    /// <summary>
    /// Shows each push message as a notification; its tap opens MainActivity with the message's
    /// "Tip" and "Cont" in the "pushData" Bundle, so the auto sign-in opens the pushed item.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMensagemService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            var pushData = new Bundle();
            pushData.PutString("Tip", message.Data["Tip"]);
            pushData.PutString("Cont", message.Data["Cont"]);

            var intent = new Intent(this, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.PutExtra("pushData", pushData);
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            var notificacao = new Notification.Builder(this)
                .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
                .SetContentTitle(GetString(Resource.String.app_name))
                .SetContentText(message.GetNotification()?.Body)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .Build();
            ((NotificationManager)GetSystemService(NotificationService)).Notify(0, notificacao);
        }
    }
}
