// Stands in for the Big Fish SDK's bfgUtils: bfgUDID, the SDK's id of this device. Here: an MD5 of the
// machine and user names, so it stays the same from run to run on one machine.
using System;
using System.Security.Cryptography;
using System.Text;

public static class bfgUtils
{
    public static string bfgUDID()
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }
}
