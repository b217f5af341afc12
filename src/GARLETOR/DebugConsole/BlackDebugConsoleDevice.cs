/*
 * Extends the debug console device with Settings, User and Gameplay windows. While the console is
 * open, it tints the camera background and disables the game's NGUI UICamera; Close restores both.
 * A static helper sends a text message as one UDP datagram to port 44445. That datagram goes to
 * BroadcastAddressSetting when it is set, otherwise to the broadcast address derived from the
 * first local IP under a /24 mask.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace GARLETOR.DebugConsole
{
	public class BlackDebugConsoleDevice : GARLETORDebugConsoleDevice
	{
		public const int PORT = 44445;

		public const byte SUBNET_BIT_COUNT = 24;

		// Where the user id is broadcast when set (the start points it at this machine), else the local network's broadcast address.
		public static IPAddress BroadcastAddressSetting;

		public static void BroadcastMessageToNetwork(string message)
		{
			IPAddress[] iPAddresses = InternetExtensions.GetIPAddresses();
			// With no local address found, nothing is sent and no error is raised.
			if (iPAddresses.Length != 0)
			{
				IPAddress subnetMask = InternetExtensions.GetSubnetMask(iPAddresses[0], 24);
				IPAddress broadcastAddress = BroadcastAddressSetting ?? InternetExtensions.GetBroadcastAddress(iPAddresses[0], subnetMask);
				// ASCII encoding turns any non-ASCII character into '?', so the message should
				// stay within ASCII.
				byte[] array = Encoding.ASCII.GetBytes(message);
				IPEndPoint ipEndpoint = new IPEndPoint(broadcastAddress, 44445);
				Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				// Sending to a broadcast address raises a SocketException unless broadcasting is
				// enabled on the socket.
				socket.EnableBroadcast = true;
				socket.SendTo(array, ipEndpoint);
			}
		}

		protected override void CreateWindows()
		{
			base.CreateWindows();
			windowContainer.AddWindow("Settings", new DebugWindowSettings(WindowContainerBodyArea));
			windowContainer.AddWindow("User", new DebugWindowUser(WindowContainerBodyArea));
			windowContainer.AddWindow("Gameplay", new DebugWindowGameplay(WindowContainerBodyArea));
		}

		public override void Open()
		{
			base.Open();
			// A blue tint with alpha about 0.02 sits behind the console, and Close sets it back to
			// black.
			GetComponent<Camera>().backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
			if (ScreenManager.Instance != null)
			{
				// The UICamera is disabled so input handled by NGUI does not reach the game UI
				// under the console; Close enables it again.
				UICamera componentInChildren = ScreenManager.Instance.gameObject.GetComponentInChildren<UICamera>(true);
				componentInChildren.enabled = false;
			}
		}

		public override void Close(int id)
		{
			GetComponent<Camera>().backgroundColor = Color.black;
			base.Close(id);
			if (ScreenManager.Instance != null)
			{
				UICamera componentInChildren = ScreenManager.Instance.gameObject.GetComponentInChildren<UICamera>(true);
				componentInChildren.enabled = true;
			}
		}
	}
}
