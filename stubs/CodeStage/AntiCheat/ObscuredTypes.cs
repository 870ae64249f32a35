// Stand-in for the CodeStage Anti-Cheat Toolkit's obscured types: each holds its plain value (no
// memory encryption), converts to and from its base type and reads and writes as a plain JSON
// value. SetNewCryptoKey only records the key.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    sealed class PlainValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return true; }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var field = objectType.GetField("value", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var boxed = Activator.CreateInstance(objectType);
            field.SetValue(boxed, serializer.Deserialize(reader, field.FieldType));
            return boxed;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var field = value.GetType().GetField("value", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            serializer.Serialize(writer, field.GetValue(value));
        }
    }

    [Serializable, JsonConverter(typeof(PlainValueConverter))]
    public struct ObscuredInt : IComparable<ObscuredInt>
    {
        internal static int cryptoKey;
        [UnityEngine.SerializeField] int value;

        public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; }
        public static implicit operator int(ObscuredInt v) { return v.value; }
        public static implicit operator ObscuredInt(int v) { return new ObscuredInt { value = v }; }
        public static ObscuredInt operator ++(ObscuredInt v) { return v.value + 1; }
        public static ObscuredInt operator --(ObscuredInt v) { return v.value - 1; }
        public int CompareTo(ObscuredInt other) { return value.CompareTo(other.value); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format) { return value.ToString(format); }
        public override bool Equals(object obj) { return obj is ObscuredInt o && o.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
    }

    [Serializable, JsonConverter(typeof(PlainValueConverter))]
    public struct ObscuredLong : IComparable<ObscuredLong>
    {
        internal static long cryptoKey;
        [UnityEngine.SerializeField] long value;

        public static void SetNewCryptoKey(long newKey) { cryptoKey = newKey; }
        public static implicit operator long(ObscuredLong v) { return v.value; }
        public static implicit operator ObscuredLong(long v) { return new ObscuredLong { value = v }; }
        public static ObscuredLong operator ++(ObscuredLong v) { return v.value + 1; }
        public static ObscuredLong operator --(ObscuredLong v) { return v.value - 1; }
        public int CompareTo(ObscuredLong other) { return value.CompareTo(other.value); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format) { return value.ToString(format); }
        public override bool Equals(object obj) { return obj is ObscuredLong o && o.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
    }

    [Serializable, JsonConverter(typeof(PlainValueConverter))]
    public struct ObscuredFloat : IComparable<ObscuredFloat>
    {
        internal static int cryptoKey;
        [UnityEngine.SerializeField] float value;

        public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; }
        public static implicit operator float(ObscuredFloat v) { return v.value; }
        public static implicit operator ObscuredFloat(float v) { return new ObscuredFloat { value = v }; }
        public static ObscuredFloat operator ++(ObscuredFloat v) { return v.value + 1; }
        public static ObscuredFloat operator --(ObscuredFloat v) { return v.value - 1; }
        public int CompareTo(ObscuredFloat other) { return value.CompareTo(other.value); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format) { return value.ToString(format); }
        public override bool Equals(object obj) { return obj is ObscuredFloat o && o.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
    }

    [Serializable, JsonConverter(typeof(PlainValueConverter))]
    public struct ObscuredDouble : IComparable<ObscuredDouble>
    {
        internal static long cryptoKey;
        [UnityEngine.SerializeField] double value;

        public static void SetNewCryptoKey(long newKey) { cryptoKey = newKey; }
        public static implicit operator double(ObscuredDouble v) { return v.value; }
        public static implicit operator ObscuredDouble(double v) { return new ObscuredDouble { value = v }; }
        public static ObscuredDouble operator ++(ObscuredDouble v) { return v.value + 1; }
        public static ObscuredDouble operator --(ObscuredDouble v) { return v.value - 1; }
        public int CompareTo(ObscuredDouble other) { return value.CompareTo(other.value); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format) { return value.ToString(format); }
        public override bool Equals(object obj) { return obj is ObscuredDouble o && o.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
    }

    [Serializable, JsonConverter(typeof(PlainValueConverter))]
    public struct ObscuredBool
    {
        [UnityEngine.SerializeField] bool value;

        public static implicit operator bool(ObscuredBool v) { return v.value; }
        public static implicit operator ObscuredBool(bool v) { return new ObscuredBool { value = v }; }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable, JsonConverter(typeof(PlainValueConverter))]
    public sealed class ObscuredString
    {
        internal static string cryptoKey = "";
        [UnityEngine.SerializeField] string value;

        public static void SetNewCryptoKey(string newKey) { cryptoKey = newKey; }
        public static implicit operator string(ObscuredString v) { return v == null ? null : v.value; }
        public static implicit operator ObscuredString(string v) { return v == null ? null : new ObscuredString { value = v }; }
        public override string ToString() { return value; }
    }
}
