/*
 * Checks a Google Play purchase receipt and records the outcome per product for a later one-time
 * check. The first Verify checks the RSA signature over the receipt JSON with SHA-1. It then
 * compares the receipt's packageName and productId with the expected ones and stores "true" or
 * "false" under the product id in a dictionary kept in ObscuredPrefs. The second Verify reads that
 * stored entry for a key, removes it, and returns false only if the stored value was not "true".
 * Both methods serialize the dictionary with the "@@" and "@@@" separators, so the two must agree.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using Sellevo.Core.SimpleJSON;
using Sellevo.Core;


public static class GooglePlayPurchaseGuard
{
    private const string PURCHASE_KEY = "purchaseKey";
    private const string TRUE_KEY = "true";
    private const string FALSE_KEY = "false";


    /// <summary>
    /// Returns true only when the signature verifies and both fields match. Any exception, such as
    /// malformed base64, leads to a stored false and a false return.
    /// </summary>
    public static bool Verify(string purchaseJson, string base64Signature, string productId, string packageName)
    {
        string keyXML = "<RSAKeyValue>\r\n                <Modulus>YOUR_GOOGLE_PLAY_PUBLIC_KEY_MODULUS</Modulus>\r\n                <Exponent>AQAB</Exponent>\r\n            </RSAKeyValue>";
        Debug.LogWarning(keyXML);
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
        {
            try
            {
                rsa.FromXmlString(keyXML);
                byte[] signature = Convert.FromBase64String(base64Signature);
                SHA1Managed sha1 = new SHA1Managed();
                byte[] data = Encoding.UTF8.GetBytes(purchaseJson);
                // The SHA-1 hash is taken over the UTF-8 bytes of the exact receipt string, so any
                // change to its text makes the check fail.
                bool result = rsa.VerifyData(data, sha1, signature);

                if (result)
                {
                    JSONNode json = JSON.Parse(purchaseJson);

                    string actPackageName = json["packageName"].Value;
                    string actProductId = json["productId"].Value;
                    if (actPackageName != packageName)
                    {
                        result = false;
                        Logger.LogError("packageName mismatch. Hack detected!");
                    }

                    if (actProductId != productId)
                    {
                        result = false;
                        Logger.LogError("productId mismatch. Hack detected!");
                    }
                }
                else
                {
                    Logger.LogError("Receipt signature mismatch. Hack detected!");
                }

                SaveResult(productId, result ? TRUE_KEY : FALSE_KEY);

                return result;
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

            SaveResult(productId, FALSE_KEY);

            return false;
        }
    }

    /// <summary>
    /// A missing prefs string or an unknown key returns true. A present key is removed and saved
    /// back, so a second call for the same key also returns true.
    /// </summary>
    public static bool Verify(string key)
    {
        bool value = true;
        string data = ObscuredPrefs.GetString(PURCHASE_KEY, string.Empty);
        Dictionary<string, string> dict = string.IsNullOrEmpty(data) ? new Dictionary<string, string>() : DictionaryExtentions.DeserializePlainStringToDictionary(data, "@@", "@@@");

        if (dict.ContainsKey(key))
        {
            if (dict[key] != TRUE_KEY)
            {
                value = false;
            }

            dict.Remove(key);
            ObscuredPrefs.SetString(PURCHASE_KEY, dict.SerializeToPlainString("@@", "@@@"));
            ObscuredPrefs.Save();
        }

        return value;
    }

    static void SaveResult(string key, string value)
    {
        string data = ObscuredPrefs.GetString(PURCHASE_KEY, string.Empty);
        Dictionary<string, string> dict = string.IsNullOrEmpty(data) ? new Dictionary<string, string>() : DictionaryExtentions.DeserializePlainStringToDictionary(data, "@@", "@@@");

        // Overwrites any earlier entry, so only the latest result per product is kept.
        if (dict.ContainsKey(key))
        {
            dict[key] = value;
        }
        else
        {
            dict.Add(key, value);
        }       
        
        ObscuredPrefs.SetString(PURCHASE_KEY, dict.SerializeToPlainString("@@", "@@@"));
        ObscuredPrefs.Save();
    }
}
