/*
 * Closes the app by finishing the main activity together with the activities below it in the same
 * task.
 */
using Xamarin.Forms;

using DraviTix;
using DraviTix.NativeService;

[assembly: Xamarin.Forms.Dependency(typeof(DraviTix.Droid.ExitService))]
namespace DraviTix.Droid
{
	public class ExitService : IExitService
	{
        public void ExitApp()
		{
            ((Android.App.Activity)MainActivity.Instance).FinishAffinity();
        }
    }
}
