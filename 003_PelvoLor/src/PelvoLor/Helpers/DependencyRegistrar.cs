/*
 * Registers the app's services with the container: one shared instance each of the connection,
 * data and device services. The login view model is registered by type, with no instance supplied.
 */
using PelvoLor.Helpers.Connections;
using PelvoLor.ViewModels;
using Sri.Xamarin.Common;
using Splat;
using Xamarin.Forms;

namespace PelvoLor.Helpers

{
	public class DependencyRegistrar : DependencyResolverBase
	{
		public override void Builder()
		{
            SriGlobal.RegisterSingleton<IConnection>(new ConnectionAPI());
			SriGlobal.RegisterSingleton<IDataService>(new DataService());
			SriGlobal.RegisterSingleton<IDevice>(new DeviceService());

			#region ViewModel

			SriGlobal.Register<LoginViewModel>();
            
  			#endregion
		}
	}
}
