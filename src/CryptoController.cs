using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public static class CryptoController
{
    public static string PrefsCryptoKey
    {
        get
        {
            return ObscuredPrefs.GetString("CryptoKey");
        }
        set
        {
            ObscuredPrefs.SetString("CryptoKey", value);
        }
    }

    public static void ApplyPrefsCryptoKey()
    {
        // The fixed key must be set first, because the stored per-device key is itself read
        // through ObscuredPrefs.
        ObscuredPrefs.CryptoKey = "OBSCURED_PREFS_KEY_PLACEHOLDER";
        if (string.IsNullOrEmpty(PrefsCryptoKey))
        {
            // First run only: the key is stored as the decimal text of a random int.
            PrefsCryptoKey = RandomKey().ToString();
            // Flushed now so the key survives the app being killed.
            PlayerPrefs.Save();
        }
        ObscuredPrefs.CryptoKey = PrefsCryptoKey;
    }

    public static void GenerateCryptoKeys()
    {
        ObscuredDouble.SetNewCryptoKey(RandomKey());
        ObscuredLong.SetNewCryptoKey(RandomKey());
        ObscuredInt.SetNewCryptoKey(RandomKey());
        ObscuredFloat.SetNewCryptoKey(RandomKey());
        ObscuredString.SetNewCryptoKey(RandomKey().ToString());
    }

    private static int RandomKey()
    {
        byte[] bytes = new byte[4];
        RandomNumberGenerator rng = RandomNumberGenerator.Create();
        rng.GetBytes(bytes);
        // Can be any int value, negative included.
        return System.BitConverter.ToInt32(bytes, 0);
    }
}
