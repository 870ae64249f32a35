/*
 * Sets up the encryption keys for ObscuredPrefs and the Obscured value types. A random per-device
 * key is created once and stored inside ObscuredPrefs, encrypted with the constant FIXED_KEY.
 * After that it becomes the active key for all later prefs.
 */
using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public static class CryptoController
{
    private const string FIXED_KEY = "OBSCURED_PREFS_KEY_PLACEHOLDER";

    public static string PrefsCryptoKey
    {
        get
        {
            // The per-device key is stored under the fixed key, whichever key is in use now.
            string currentKey = ObscuredPrefs.CryptoKey;
            ObscuredPrefs.CryptoKey = FIXED_KEY;
            string value = ObscuredPrefs.GetString("CryptoKey");
            ObscuredPrefs.CryptoKey = currentKey;
            return value;
        }
        set
        {
            // The value is written under whichever key is active at the time, so
            // ApplyPrefsCryptoKey calls this only while FIXED_KEY is set.
            ObscuredPrefs.SetString("CryptoKey", value);
        }
    }

    public static void ApplyPrefsCryptoKey()
    {
        ObscuredPrefs.CryptoKey = FIXED_KEY;
        // The key is empty only on the first run. Saving right away means later launches read back
        // the same key, so data encrypted with it stays readable.
        if (string.IsNullOrEmpty(PrefsCryptoKey))
        {
            PrefsCryptoKey = RandomKey().ToString();
            PlayerPrefs.Save();
        }
        ObscuredPrefs.CryptoKey = PrefsCryptoKey;
    }

    public static void GenerateCryptoKeys()
    {
        // Every type gets its own independent random key.
        ObscuredDouble.SetNewCryptoKey(RandomKey());
        ObscuredLong.SetNewCryptoKey(RandomKey());
        ObscuredInt.SetNewCryptoKey(RandomKey());
        ObscuredFloat.SetNewCryptoKey(RandomKey());
        ObscuredString.SetNewCryptoKey(RandomKey().ToString());
    }

    private static int RandomKey()
    {
        // Four random bytes are read as an int, so the key can be any 32-bit value, including
        // negative ones.
        byte[] bytes = new byte[4];
        RandomNumberGenerator rng = RandomNumberGenerator.Create();
        rng.GetBytes(bytes);
        return System.BitConverter.ToInt32(bytes, 0);
    }
}
