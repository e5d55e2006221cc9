/*
 * This single Android activity hosts the Xamarin.Forms app. On creation it initializes the
 * platform libraries, colors the status bar, hooks exception logging, creates two notification
 * channels and loads the app with the Autofac setup. While the activity is in the foreground, NFC
 * reader mode and a location-provider receiver are active; OnResume creates them and OnPause
 * removes them. The activity uses SingleTask launch mode, so links that come back from the browser
 * reach OnNewIntent. There the transaction id is parsed out and passed to the payment service, and
 * other intents go to local-notification tap handling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.Nfc;
using Android.OS;
using Android.Runtime;
using Android.Views;

using CommonServiceLocator;

using MobileTicket.Forms.Droid.Services;
using MobileTicket.Forms.Services;

using Plugin.CurrentActivity;
using Plugin.InputKit.Platforms.Droid;
using Plugin.LocalNotification;

using FFImageLoading;
using FFImageLoading.Config;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MobileTicket.Forms.Droid
{
	[Activity(Label = "MobileTickets", Icon = "@mipmap/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
	, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)] //LaunchMode is set to singleTask because when the activity goes to the browser for 3Dsecure and comes back, it returns to 'MainActivity.OnNewIntent' not the 'OnCreate'
	[IntentFilter(new string[] { Android.Content.Intent.ActionView}, 
		DataScheme = "alvirel", DataHost = "payment_return", 
			Categories = new[] { Android.Content.Intent.CategoryBrowsable , Android.Content.Intent.CategoryDefault })]
	public class MainActivity : FormsAppCompatActivity
	{
		// Assigned at the start of OnCreate and never cleared, so it refers to the most recently
		// created instance.
		public static MainActivity Current { get; private set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			Current = this;
			// Both layout resources are assigned before base.OnCreate so that Forms inflates the
			// tab bar and toolbar from them.
			FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
			FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

			base.OnCreate(savedInstanceState);
			Config.Init(this, savedInstanceState);

			// SetStatusBarColor needs API 21 or later, and it only has an effect once translucent
			// status is cleared and system bar backgrounds are drawn.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
				Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
				Window.SetStatusBarColor(new Android.Graphics.Color(109, 62, 145));
			}

			CrossCurrentActivity.Current.Init(this, savedInstanceState);

			Xamarin.Essentials.Platform.Init(this, savedInstanceState);
			Xamarin.Forms.Forms.Init(this, savedInstanceState);
			FormsMaterial.Init(this, savedInstanceState);

			Xamarin.FormsGoogleMaps.Init(this, savedInstanceState);

			ZXing.Net.Mobile.Forms.Android.Platform.Init();

			Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, savedInstanceState);

			var config = new Configuration();
			config.VerboseLogging = false;
			config.VerbosePerformanceLogging = false;
			config.VerboseMemoryCacheLogging = false;
			config.VerboseLoadingCancelledLogging = false;

			// Both handlers only write to the Android log; neither one stops the process from
			// going down.
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
			TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

			// The channel ids are the enum member names from ToString, so notifications must be
			// scheduled with those same strings to land in these channels.
			NotificationCenter.CreateNotificationChannel(new Plugin.LocalNotification.Platform.Droid.NotificationChannelRequest
			{
				Id = NotificationStatusChannel.ExpirationChannel.ToString(),
				Name = "Expiration",
				LightColor = new Android.Graphics.Color(109, 62, 145),
			});

			NotificationCenter.CreateNotificationChannel(new Plugin.LocalNotification.Platform.Droid.NotificationChannelRequest
			{
				Id = NotificationStatusChannel.ExpirationOffChannel.ToString(),
				Name = "Expiration (-15min)",
				LightColor = new Android.Graphics.Color(149, 193, 31),
			});

			// This runs after every platform Init call. The soft-input setting on the next line
			// reads Application.Current, which exists only once LoadApplication has run.
			LoadApplication(new App(new IocSetup()));
			Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>()
				, Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

			// Handles a notification tap that launched the activity from scratch; taps that arrive
			// while it is already running come through OnNewIntent.
			Plugin.LocalNotification.NotificationCenter.NotifyNotificationTapped(this.Intent);
		}

		protected override void OnResume()
		{
			base.OnResume();
			EnableNfc();
			RegisterReceivers();
		}

		protected override void OnPause()
		{
			base.OnPause();
			DisableNfc();

			// The count is read once before the loop, and each pass dequeues one receiver. A
			// failing unregister is swallowed so that the remaining receivers are still removed.
			for (var i = _receivers.Count - 1; i >= 0; i--)
			{
				try
				{
					UnregisterReceiver(_receivers.Dequeue());
				}
				catch (Exception exLocation)
				{
				}
			}
			_receivers.Clear();
		}

		// Receivers registered in OnResume are kept here so OnPause can unregister them; each
		// resume creates a new receiver.
		readonly Queue<BroadcastReceiver> _receivers = new Queue<BroadcastReceiver>();
		void RegisterReceivers()
		{
			var rxLocationFilter = new IntentFilter(LocationManager.ProvidersChangedAction);
			rxLocationFilter.AddAction(Intent.ActionProviderChanged);

			// The GPS service comes from the service locator, which is populated when
			// LoadApplication runs in OnCreate, before the first OnResume.
			var receiverLocation = new LocationSwitchStateReceiver(ServiceLocator.Current.GetInstance<IGpsService>());
			_receivers.Enqueue(receiverLocation);
			RegisterReceiver(receiverLocation, rxLocationFilter);
		}


		public static readonly string[] AppPermissions = new []
{
	Android.Manifest.Permission.AccessCoarseLocation,
	Android.Manifest.Permission.AccessFineLocation
};
		void EnableNfc()
		{
			var adapter = NfcAdapter.GetDefaultAdapter(this);
			// The adapter is null on devices without NFC, and the null-conditional call then does
			// nothing. Reader mode polls only NFC-A tags and skips the NDEF check, with no
			// callback.
			adapter?.EnableReaderMode(this, null, NfcReaderFlags.NfcA | NfcReaderFlags.SkipNdefCheck, null);
		}

		void DisableNfc()
		{
			var adapter = NfcAdapter.GetDefaultAdapter(this);
			adapter?.DisableReaderMode(this);
		}

		void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			Android.Util.Log.Error("com.bellavik.mobiletickets", "An unobserved exception occured : {0}", e.Exception);
		}

		void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Android.Util.Log.Error("com.bellavik.mobiletickets", "An unhandled exception occured : {0}", e.ExceptionObject);
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
		{
			// Forwarded to Xamarin.Essentials so its pending permission requests receive their
			// results.
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

		protected override async void OnNewIntent(Intent intent)
		{
			var data = intent?.Data;

			// Example: a link ending in /3dsecure-return/4821 matches, and 4821 is parsed and
			// handed to the payment service.
			if (data != null && data.Scheme == "alvirel" && data.Host == "payment_return")
			{
				var match = new Regex(@"^alvirel://payment_return/3dsecure-return/(?<transactionId>\d*)").Match(data.ToString());
				if (match.Success)
				{
					var value = int.Parse(match.Groups["transactionId"].Value);
					// OnNewIntent is async void, so base.OnNewIntent runs only after this await
					// completes; an exception thrown here goes to the unhandled-exception path.
					await ServiceLocator.Current.GetInstance<IPaymentService>().TryProcessPendingPaymentAsync(value);
				}
			}
			else if(data != null && data.Scheme == "talribex" && data.Host == "launch")
			{
				//ignore
			}
			else
			{
				// Any intent that is not one of the two deep links is treated as a possible
				// notification tap.
				NotificationCenter.NotifyNotificationTapped(intent);
			}

			base.OnNewIntent(intent);
		}
		
		private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			LogUnhandledException(new Exception("TaskSchedulerOnUnobservedTaskException", e.Exception));
		}

		private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			LogUnhandledException(new Exception("CurrentDomainOnUnhandledException", e.ExceptionObject as Exception));
		}

		// Writes to Fatal.log in the personal folder and overwrites any earlier report, so only
		// the latest crash is kept. Every error is swallowed, including one from a null exception,
		// so this call never throws.
		internal static void LogUnhandledException(Exception exception)
		{
			try
			{
				var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Fatal.log");
				var errorMessage = $"Time: {DateTime.Now}\r\nError: Unhandled Exception\r\n{exception.ToString()}";
				File.WriteAllText(path, errorMessage);
			}
			catch
			{
				// just suppress any error logging exceptions
			}
		}

		
		// Shows Fatal.log if it exists. The file is deleted only when Close is tapped, so the
		// report keeps coming back until the user dismisses it.
		void DisplayCrashReport()
		{
			var appFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

			var errorFilePath = System.IO.Path.Combine(appFolder, "Fatal.log");
			if (!System.IO.File.Exists(errorFilePath)) return;

			var errorText = System.IO.File.ReadAllText(errorFilePath);
			new AlertDialog.Builder(this)
				.SetPositiveButton("Close", (sender, args) =>
				{
					System.IO.File.Delete(errorFilePath);
				})
				.SetMessage(errorText)
				.SetTitle("Crash Report")
				.Show();
		}
	}
}
