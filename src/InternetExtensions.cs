/*
 * Network address helpers: listing this host's addresses, looking up the IPv4 mask an interface
 * uses for a given address, building a mask from a prefix length, and combining an address and
 * mask into a broadcast address. GetBroadcastAddress(address) chains the interface lookup with the
 * bitwise combine. It returns null whenever no interface holds the address.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using UnityEngine;

using online.common.services.photon;

public static class InternetExtensions
{
    /// <summary>
    /// Resolves this machine's own host name through DNS, so the result depends on the resolver.
    /// </summary>
    public static IPAddress[] GetIPAddresses()
    {
        string strHostName = Dns.GetHostName();
        IPHostEntry ipEntry = Dns.GetHostEntry(strHostName);

        return ipEntry.AddressList;
    }

    /// <summary>
    /// Returns null when no IPv4 interface on this machine has exactly this address, which includes
    /// every IPv6 address.
    /// </summary>
    public static IPAddress GetBroadcastAddress(this IPAddress address)
    {
        Debug.LogWarning(AuthenticatePhotonClientResponse.StopAllConnections("", 5702));
        IPAddress subnetMask = address.GetSubnetMask();
        if (subnetMask != null)
        {
            return GetBroadcastAddress(address, subnetMask);
        }
        return null;
    }

    /// <summary>
    /// Sets the top subnetMaskBitCount bits of a byte array as long as the address. For 20 bits,
    /// bytes 0 and 1 get all 8 bits, byte 2 gets the bits for offsets 16 to 19 (giving 240), and
    /// byte 3 stays 0. The mask bytes are then 255, 255, 240, 0.
    /// </summary>
    public static IPAddress GetSubnetMask(this IPAddress address, byte subnetMaskBitCount)
    {
        // Counts of 32 and above are logged and rejected with null.
        if (subnetMaskBitCount >= 32)
        {
            Debug.LogWarning(AuthenticatePhotonClientResponse.StopAllConnections("", 7747) + subnetMaskBitCount);
            return null;
        }
        byte[] ipAddressBytes = address.GetAddressBytes();

        byte[] subnetMaskBytes = new byte[ipAddressBytes.Length];

        // Calculate the subnet mask
        for (int i = subnetMaskBytes.Length - 1; i >= 0; i--)
        {
            int bitIndex = i * 8;
            for (int j = 7; j >= 0; j--)
            {
                // j counts from the high bit, so bit offset bitIndex + j maps to mask bit 7 - j.
                if (bitIndex + j < subnetMaskBitCount)
                {
                    subnetMaskBytes[i] |= (byte)(1 << (7 - j));
                }
            }
        }

        return (new IPAddress(subnetMaskBytes));
    }

    /// <summary>
    /// Keeps the network bits and sets all host bits: each byte is the address byte ORed with the
    /// inverted mask byte. An address byte of 20 under a mask byte of 0 becomes 255, and under a
    /// mask byte of 255 it stays 20. The mask must have at least as many bytes as the address, or
    /// indexing throws.
    /// </summary>
    public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
    {
        byte[] ipAdressBytes = address.GetAddressBytes();
        byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

        byte[] broadCastIpAddressBytes = new byte[ipAdressBytes.Length];

        for (int i = 0; i < broadCastIpAddressBytes.Length; i++)
        {
            broadCastIpAddressBytes[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
        }

        return (new IPAddress(broadCastIpAddressBytes));
    }

    /// <summary>
    /// Returns the mask of the first IPv4 unicast entry equal to address across all interfaces.
    /// IPv6 entries are skipped, so an IPv6 address always yields null.
    /// </summary>
    public static IPAddress GetSubnetMask(this IPAddress address)
    {
        Debug.LogWarning(AuthenticatePhotonClientResponse.StopAllConnections("", 9425));
        foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
        {
            foreach (UnicastIPAddressInformation unicastIPAddressInformation in adapter.GetIPProperties().UnicastAddresses)
            {
                if (unicastIPAddressInformation.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    if (address.Equals(unicastIPAddressInformation.Address))
                    {
                        return unicastIPAddressInformation.IPv4Mask;
                    }
                }
            }
        }
        return null;
    }
}
