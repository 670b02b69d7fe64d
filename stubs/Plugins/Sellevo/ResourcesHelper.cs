// Stands in for the game's own Android helper (the Java class sellevo.core.common.ResourcesHelper in the
// studio's jar), which the game reaches through AndroidJavaClass.CallStatic; the engine stand-in's
// AndroidJavaClass calls the static methods of this class of the same full name.
namespace sellevo.core.common
{
    public static class ResourcesHelper
    {
        /// <summary>
        /// The resource id of the app's notification icon (drawable "notification_icon"), as Android's
        /// generated R class numbers an app's first drawable: package 0x7f, type 0x02, entry 0.
        /// </summary>
        public const int NOTIFICATION_ICON_ID = 0x7f020000;

        public static int GetNotificationIcon()
        {
            return NOTIFICATION_ICON_ID;
        }
    }
}
