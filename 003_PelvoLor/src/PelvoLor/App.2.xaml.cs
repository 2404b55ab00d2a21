using System;
using System.IO;
using PelvoLor;
using PelvoLor.Helpers;
using PelvoLor.Models;
using PelvoLor.ViewModels;
using PelvoLor.Views;
using Sri.Xamarin.Common;
using Splat;
using Xamarin.Forms;

namespace PelvoLor
{
	public partial class App : Application
	{
        private static PelvoLorDB database;

        public static PelvoLorDB Database
        {
            get
            {
                if (database == null)
                {
                    database = new PelvoLorDB();
                }
                return database;
            }

            set
            {
                database = value;
            }
        }

		public static Stream Stream { get; set; }

		public App()
		{
			DependencyResolver.ResolveUsing(new DependencyRegistrar());

			InitializeComponent();

			MainPage = new LoadingPage();
		}

	

		protected override void OnStart()
		{

		}

		protected override void OnSleep()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume()
		{
			// Handle when your app resumes
		}


        public static string BaseImageUrl()
        {
#if DEBUG
            return "https://storage-test.example/";
#endif
            return "https://storage.example/";
        }

        public enum Screen
        {
            Twin,
            SinglePortrait,
            SingleLandscape
        }
        public static Screen DeviceScreen
        {
            get
            {
                var height = Math.Max(Xamarin.Forms.Application.Current.MainPage.Width, Xamarin.Forms.Application.Current.MainPage.Height);
                var width = Math.Min(Xamarin.Forms.Application.Current.MainPage.Width, Xamarin.Forms.Application.Current.MainPage.Height);
                var ratio = height / width;

                //check for Surface duo.
                if (ratio < 1.5)
                {
                    return Screen.Twin;
                }
                else if (Device.RuntimePlatform == Device.Android && UserModel.CurrentUser != null && UserModel.CurrentUser.UserID != 0)
                {
                    if (App.Current.MainPage.Width < 850)
                    {
                        return Screen.SinglePortrait;
                    }
                    else
                    {
                        return Screen.SingleLandscape;
                    }
                }
                return Screen.SinglePortrait;
            }

        }
    }
}
