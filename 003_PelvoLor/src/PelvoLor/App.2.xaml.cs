/*
 * Starts the application: it registers services before the XAML loads and shows a loading page
 * first. It also exposes one lazily created local database, shared through a static property.
 */
using System;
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

        /// <summary>
        /// The database is built on the first get and reused after that. Assigning replaces the
        /// shared instance, and assigning null makes the next get build a new one.
        /// </summary>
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

		public App()
		{
			// Services are registered first, so they are available to anything the XAML or the
			// loading page resolves.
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
    }
}
