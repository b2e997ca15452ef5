// Stand-in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): values kept XOR-masked with a random key, saved by Newtonsoft.Json as their plain value.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredKey
    {
        public static int Next() { return Random.Shared.Next(1, int.MaxValue); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IFormattable
    {
        private int m_key, m_hidden;

        private ObscuredInt(int value) { m_key = ObscuredKey.Next(); m_hidden = value ^ m_key; }

        /// <summary>
        /// Unlike the toolkit, decoding here runs no cheat check. No fake copy is kept, and no
        /// detector is told when m_hidden has been changed in memory, so a tampered field simply
        /// decodes to another number.
        /// </summary>
        private int Value { get { return m_hidden ^ m_key; } }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }
        public static ObscuredInt operator ++(ObscuredInt o) { return o.Value + 1; }
        public static ObscuredInt operator --(ObscuredInt o) { return o.Value - 1; }

        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public int CompareTo(ObscuredInt other) { return Value.CompareTo(other.Value); }
        public override string ToString() { return Value.ToString(); }
        public string ToString(string format) { return Value.ToString(format); }
        public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IFormattable
    {
        private int m_key, m_hidden;

        private ObscuredFloat(float value) { m_key = ObscuredKey.Next(); m_hidden = BitConverter.SingleToInt32Bits(value) ^ m_key; }

        private float Value { get { return BitConverter.Int32BitsToSingle(m_hidden ^ m_key); } }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.Value; }
        public static ObscuredFloat operator ++(ObscuredFloat o) { return o.Value + 1f; }
        public static ObscuredFloat operator --(ObscuredFloat o) { return o.Value - 1f; }

        public bool Equals(ObscuredFloat other) { return Value.Equals(other.Value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat && Equals((ObscuredFloat)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public int CompareTo(ObscuredFloat other) { return Value.CompareTo(other.Value); }
        public override string ToString() { return Value.ToString(); }
        public string ToString(string format) { return Value.ToString(format); }
        public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>, IComparable<ObscuredDouble>, IFormattable
    {
        private long m_key, m_hidden;

        private ObscuredDouble(double value) { m_key = ObscuredKey.Next(); m_hidden = BitConverter.DoubleToInt64Bits(value) ^ m_key; }

        private double Value { get { return BitConverter.Int64BitsToDouble(m_hidden ^ m_key); } }

        public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
        public static implicit operator double(ObscuredDouble value) { return value.Value; }

        public bool Equals(ObscuredDouble other) { return Value.Equals(other.Value); }
        public override bool Equals(object obj) { return obj is ObscuredDouble && Equals((ObscuredDouble)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public int CompareTo(ObscuredDouble other) { return Value.CompareTo(other.Value); }
        public override string ToString() { return Value.ToString(); }
        public string ToString(string format) { return Value.ToString(format); }
        public string ToString(string format, IFormatProvider provider) { return Value.ToString(format, provider); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private int m_key, m_hidden;

        private ObscuredBool(bool value) { m_key = ObscuredKey.Next(); m_hidden = (value ? 1 : 0) ^ m_key; }

        private bool Value { get { return (m_hidden ^ m_key) != 0; } }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.Value; }

        public bool Equals(ObscuredBool other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredBool && Equals((ObscuredBool)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString(); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly int m_key;
        private readonly char[] m_hidden;

        private ObscuredString(string value)
        {
            m_key = ObscuredKey.Next();
            m_hidden = value.ToCharArray();
            for (int i = 0; i < m_hidden.Length; i++) m_hidden[i] = (char)(m_hidden[i] ^ (m_key >> (i % 16)));
        }

        private string Value
        {
            get
            {
                char[] chars = new char[m_hidden.Length];
                for (int i = 0; i < chars.Length; i++) chars[i] = (char)(m_hidden[i] ^ (m_key >> (i % 16)));
                return new string(chars);
            }
        }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return value == null ? null : value.Value; }

        public bool Equals(ObscuredString other) { return !ReferenceEquals(other, null) && Value == other.Value; }
        public override bool Equals(object obj) { return Equals(obj as ObscuredString); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value; }
    }

    // Writes each obscured value as its plain value and reads it back.
    internal sealed class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return true; }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is ObscuredInt) writer.WriteValue((int)(ObscuredInt)value);
            else if (value is ObscuredFloat) writer.WriteValue((float)(ObscuredFloat)value);
            else if (value is ObscuredDouble) writer.WriteValue((double)(ObscuredDouble)value);
            else if (value is ObscuredBool) writer.WriteValue((bool)(ObscuredBool)value);
            else writer.WriteValue((string)(ObscuredString)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(ObscuredInt)) return (ObscuredInt)serializer.Deserialize<int>(reader);
            if (objectType == typeof(ObscuredFloat)) return (ObscuredFloat)serializer.Deserialize<float>(reader);
            if (objectType == typeof(ObscuredDouble)) return (ObscuredDouble)serializer.Deserialize<double>(reader);
            if (objectType == typeof(ObscuredBool)) return (ObscuredBool)serializer.Deserialize<bool>(reader);
            return (ObscuredString)serializer.Deserialize<string>(reader);
        }
    }
}
