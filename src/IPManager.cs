/*
 * Scans every network interface's unicast addresses and returns one address of the requested
 * family as text. Because each match overwrites the previous one, the result is the last matching
 * address seen, or an empty string when none matches.
 */
using System.Net.Sockets;
using System.Net.NetworkInformation;
using UnityEngine;
public class IPManager
{ 
    public static string NetIp="";
    /// <summary>
    /// 获取IP地址
    /// </summary>
    /// <param name="Addfam">IP地址类型</param>
    /// <returns></returns>
    public static string GetIP(ADDRESSFAM Addfam)
    {
        //判断是否开启IPv6支持
        if (Addfam == ADDRESSFAM.IPv6 && !Socket.OSSupportsIPv6)
        {
            // Null here differs from the empty string returned when no address is found.
            return null;
        }
        string output = "";
        foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
        {
            foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
            {
                if (Addfam == ADDRESSFAM.IPv4)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        output = ip.Address.ToString();
                        // Logs each IPv4 match, not just the final one.
                        Debuger.Log("啊"+output);
                    }
                }
                else if (Addfam == ADDRESSFAM.IPv6)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        output = ip.Address.ToString();
                    }
                }
            }
        }
        return output;
    }

 
}
