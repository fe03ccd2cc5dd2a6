// Stand-in for the anti-cheat plug-in's obscured value types (CodeStage.AntiCheat.ObscuredTypes).
// Each type holds its plain value (nothing is encrypted here), converts to and from it implicitly,
// and goes through Newtonsoft.Json as that plain value.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        /// <summary>
        /// The plug-in's ObscuredInt has members to read or set the encrypted form and to change
        /// the crypto key, and its cheating detector reports an altered value. This stub has none
        /// of that.
        /// </summary>
        private readonly int value;
        public ObscuredInt(int value) { this.value = value; }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt o) { return o.value; }
        public bool Equals(ObscuredInt other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredUInt : IEquatable<ObscuredUInt>
    {
        private readonly uint value;
        public ObscuredUInt(uint value) { this.value = value; }
        public static implicit operator ObscuredUInt(uint value) { return new ObscuredUInt(value); }
        public static implicit operator uint(ObscuredUInt o) { return o.value; }
        public bool Equals(ObscuredUInt other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredUInt o && Equals(o); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        private readonly long value;
        public ObscuredLong(long value) { this.value = value; }
        public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
        public static implicit operator long(ObscuredLong o) { return o.value; }
        public bool Equals(ObscuredLong other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredLong o && Equals(o); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private readonly bool value;
        public ObscuredBool(bool value) { this.value = value; }
        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool o) { return o.value; }
        public bool Equals(ObscuredBool other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredBool o && Equals(o); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    /// <summary>A string kept as is; a default value converts to null.</summary>
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredString : IEquatable<ObscuredString>
    {
        /// <summary>
        /// ObscuredString is a struct here, so an unset field holds a value that converts to null.
        /// In the plug-in ObscuredString is a class, and an unset field is itself a null reference.
        /// </summary>
        private readonly string value;
        public ObscuredString(string value) { this.value = value; }
        public static implicit operator ObscuredString(string value) { return new ObscuredString(value); }
        public static implicit operator string(ObscuredString o) { return o.value; }
        public bool Equals(ObscuredString other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredString o && Equals(o); }
        public override int GetHashCode() { return value == null ? 0 : value.GetHashCode(); }
        public override string ToString() { return value; }
    }

    /// <summary>Writes an obscured value as its plain JSON value and reads it back (also from a string token).</summary>
    public class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.Namespace == typeof(ObscuredInt).Namespace;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            switch (value)
            {
                case ObscuredInt o: writer.WriteValue((int)o); break;
                case ObscuredUInt o: writer.WriteValue((uint)o); break;
                case ObscuredLong o: writer.WriteValue((long)o); break;
                case ObscuredBool o: writer.WriteValue((bool)o); break;
                case ObscuredString o: writer.WriteValue((string)o); break;
                default: writer.WriteNull(); break;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Type type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            object v = reader.Value;
            if (reader.TokenType == JsonToken.Null)
            {
                return type == objectType ? Activator.CreateInstance(type) : null;
            }
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type == typeof(ObscuredString)) return (ObscuredString)Convert.ToString(v, inv);
            if (type == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(v, inv);
            if (type == typeof(ObscuredUInt)) return (ObscuredUInt)Convert.ToUInt32(v, inv);
            if (type == typeof(ObscuredLong)) return (ObscuredLong)Convert.ToInt64(v, inv);
            if (type == typeof(ObscuredBool))
            {
                bool b;
                return (ObscuredBool)(v is string s && !bool.TryParse(s, out b) ? Convert.ToInt64(s, inv) != 0 : Convert.ToBoolean(v, inv));
            }
            throw new JsonSerializationException("Cannot read " + objectType);
        }
    }
}
