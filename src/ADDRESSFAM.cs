/*
 * Names two IP address families; IPv4 is 0 and IPv6 is 1.
 */
using System.Net.Sockets;

public enum ADDRESSFAM
{
    IPv4,
    IPv6
}
