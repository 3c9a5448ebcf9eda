// Stand-in for Xamarin.Essentials (Platform): the Android head's start-up hooks, taking the activity, bundle and
// grant results as plain objects so this assembly needs no Android types.
namespace Xamarin.Essentials
{
    /// <summary>Platform start-up of the device APIs.</summary>
    public static class Platform
    {
        /// <summary>True once the platform head called <see cref="Init"/>.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Called by the Android head with its activity and saved state.</summary>
        public static void Init(object activity, object bundle)
        {
            IsInitialized = true;
        }

        /// <summary>
        /// Hands Android's permission answers over. <see cref="Permissions"/> answers at once, so no
        /// request is ever waiting here.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }
}
