// Stand-in for the Xam.Plugin.Connectivity package, which NuGet does not serve: connected while the
// machine has a network interface up.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
	public interface IConnectivity
	{
		bool IsConnected { get; }
	}

	public class CrossConnectivity : IConnectivity
	{
		public static IConnectivity Current { get; set; } = new CrossConnectivity();

		public bool IsConnected
		{
			get { return NetworkInterface.GetAllNetworkInterfaces().Any(x => x.OperationalStatus == OperationalStatus.Up); }
		}
	}
}
