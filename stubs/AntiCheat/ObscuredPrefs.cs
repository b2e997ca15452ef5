// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): PlayerPrefs with masked keys and values and a check sum; a value that fails its check raises onAlterationDetected.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static Action onAlterationDetected;

        public static void SetString(string key, string value) { PlayerPrefs.SetString(HideKey(key), Seal(key, value)); }
        public static string GetString(string key, string defaultValue = "") { return Read(key) ?? defaultValue; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key, float defaultValue = 0f) { float v; return float.TryParse(Read(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
        public static void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }
        public static bool GetBool(string key, bool defaultValue = false) { return GetInt(key, defaultValue ? 1 : 0) == 1; }
        public static bool HasKey(string key) { return PlayerPrefs.HasKey(HideKey(key)); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(HideKey(key)); }
        public static void Save() { PlayerPrefs.Save(); }

        private static string Read(string key)
        {
            string hidden = HideKey(key);
            if (!PlayerPrefs.HasKey(hidden)) return null;
            string value = Open(key, PlayerPrefs.GetString(hidden, ""));
            if (value == null && onAlterationDetected != null) onAlterationDetected();
            return value;
        }

        private static string HideKey(string key)
        {
            return Convert.ToBase64String(Mask(key, Encoding.UTF8.GetBytes(key)));
        }

        // Stored form: Base64 of 4 check-sum bytes followed by the masked UTF-8 value.
        private static string Seal(string key, string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value ?? "");
            byte[] stored = new byte[4 + data.Length];
            Array.Copy(CheckSum(key, data), stored, 4);
            Array.Copy(Mask(key, data), 0, stored, 4, data.Length);
            return Convert.ToBase64String(stored);
        }

        private static string Open(string key, string stored)
        {
            byte[] bytes;
            try { bytes = Convert.FromBase64String(stored); }
            catch (FormatException) { return null; }
            if (bytes.Length < 4) return null;
            byte[] data = new byte[bytes.Length - 4];
            Array.Copy(bytes, 4, data, 0, data.Length);
            data = Mask(key, data);
            byte[] sum = CheckSum(key, data);
            for (int i = 0; i < 4; i++) if (sum[i] != bytes[i]) return null;
            return Encoding.UTF8.GetString(data);
        }

        private static byte[] Mask(string key, byte[] data)
        {
            byte[] pad = SHA256.HashData(Encoding.UTF8.GetBytes("ObscuredPrefs:" + key));
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++) result[i] = (byte)(data[i] ^ pad[i % pad.Length]);
            return result;
        }

        private static byte[] CheckSum(string key, byte[] data)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            byte[] all = new byte[keyBytes.Length + data.Length];
            keyBytes.CopyTo(all, 0);
            data.CopyTo(all, keyBytes.Length);
            return SHA256.HashData(all);
        }
    }
}
