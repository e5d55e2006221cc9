/*
 * Launcher splash activity that hands off to MainActivity as soon as it resumes. It is also opened
 * by browsable view links that match its intent filter.
 */
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;

namespace MobileTicket.Forms.Droid
{
    /// <summary>
    /// NoHistory keeps the splash out of the back stack, so going back from MainActivity does not
    /// return to it.
    /// </summary>
    [Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, NoHistory = true)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault }, DataScheme = "talribex", DataHost = "launch")]
    public class SplashActivity : AppCompatActivity
    {
        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The start of MainActivity is queued on a thread-pool task rather than run inline in
            // OnResume.
            Task.Run(() => { StartActivity(new Intent(Application.Context, typeof(MainActivity))); });
        }
    }
}
