// Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs: values are kept in PlayerPrefs with the
// name and the value encoded by CryptoKey (XOR with the key, Base64, plus a check sum), so a value
// is found only under the key it was written with. A stored value that fails its check sum was
// altered outside the game: the read gives the default and the cheating detector is told.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static string CryptoKey = "e806f6";

        /// <summary>Raised when a stored value was altered outside the game.</summary>
        public static event Action onAlterationDetected;

        static byte[] Xor(byte[] data, string key)
        {
            var k = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(key) ? "-" : key);
            var result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
                result[i] = (byte)(data[i] ^ k[i % k.Length]);
            return result;
        }

        static string EncodeName(string name)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(name), CryptoKey));
        }

        static int Sum(string text)
        {
            unchecked
            {
                int h = 17;
                foreach (char c in text)
                    h = h * 31 + c;
                return h;
            }
        }

        static void Write(string name, string type, string value)
        {
            var plain = type + ":" + value;
            var payload = plain + "|" + Sum(plain + CryptoKey).ToString(CultureInfo.InvariantCulture);
            PlayerPrefs.SetString(EncodeName(name), Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(payload), CryptoKey + name)));
        }

        static string Read(string name, string type)
        {
            var encodedName = EncodeName(name);
            if (!PlayerPrefs.HasKey(encodedName))
                return null;
            string payload;
            try
            {
                payload = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(PlayerPrefs.GetString(encodedName, "")), CryptoKey + name));
            }
            catch (FormatException)
            {
                payload = "";
            }
            int bar = payload.LastIndexOf('|');
            if (bar < 0 || payload.Substring(bar + 1) != Sum(payload.Substring(0, bar) + CryptoKey).ToString(CultureInfo.InvariantCulture))
            {
                onAlterationDetected?.Invoke();
                Detectors.ObscuredCheatingDetector.Report();
                return null;
            }
            var plain = payload.Substring(0, bar);
            return plain.StartsWith(type + ":") ? plain.Substring(type.Length + 1) : null;
        }

        static readonly CultureInfo C = CultureInfo.InvariantCulture;

        public static void SetInt(string key, int value) { Write(key, "i", value.ToString(C)); }
        public static void SetLong(string key, long value) { Write(key, "l", value.ToString(C)); }
        public static void SetFloat(string key, float value) { Write(key, "f", value.ToString("R", C)); }
        public static void SetDouble(string key, double value) { Write(key, "d", value.ToString("R", C)); }
        public static void SetBool(string key, bool value) { Write(key, "b", value ? "1" : "0"); }
        public static void SetString(string key, string value) { Write(key, "s", value ?? ""); }

        public static int GetInt(string key, int defaultValue = 0) { var v = Read(key, "i"); return v == null ? defaultValue : int.Parse(v, C); }
        public static long GetLong(string key, long defaultValue = 0) { var v = Read(key, "l"); return v == null ? defaultValue : long.Parse(v, C); }
        public static float GetFloat(string key, float defaultValue = 0) { var v = Read(key, "f"); return v == null ? defaultValue : float.Parse(v, C); }
        public static double GetDouble(string key, double defaultValue = 0) { var v = Read(key, "d"); return v == null ? defaultValue : double.Parse(v, C); }
        public static bool GetBool(string key, bool defaultValue = false) { var v = Read(key, "b"); return v == null ? defaultValue : v == "1"; }
        public static string GetString(string key, string defaultValue = "") { return Read(key, "s") ?? defaultValue; }

        public static bool HasKey(string key) { return PlayerPrefs.HasKey(EncodeName(key)); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(EncodeName(key)); }
        public static void Save() { PlayerPrefs.Save(); }
    }
}
