// Stand-in for TrueSync.FP (TrueSync): a fixed-point number, Q32.32 in a long. Atan2 and Sqrt compute through double and convert back.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace TrueSync
{
    // Json: written as its raw Q32.32 value (an integer), so a round trip keeps the value exactly.
    [JsonConverter(typeof(FP.Converter))]
    public struct FP : IEquatable<FP>
    {
        private const long OneRaw = 1L << 32;
        private const long FractionMask = OneRaw - 1;

        private readonly long _raw;

        private FP(long raw)
        {
            _raw = raw;
        }

        public static readonly FP Rad2Deg = 180.0 / Math.PI;

        public static FP Abs(FP value)
        {
            return new FP(value._raw < 0 ? -value._raw : value._raw);
        }

        public static FP Ceiling(FP value)
        {
            return new FP((value._raw + FractionMask) & ~FractionMask);
        }

        public static FP Atan2(FP y, FP x)
        {
            return Math.Atan2(y.ToDouble(), x.ToDouble());
        }

        internal static FP Sqrt(FP value)
        {
            return value._raw <= 0 ? new FP(0) : (FP)Math.Sqrt(value.ToDouble());
        }

        internal double ToDouble()
        {
            return _raw / (double)OneRaw;
        }

        public static implicit operator FP(int value) => new FP((long)value << 32);
        public static implicit operator FP(float value) => FromDouble(value);
        public static implicit operator FP(double value) => FromDouble(value);
        public static explicit operator float(FP value) => (float)value.ToDouble();
        // Truncates toward zero, like a cast of a float.
        public static explicit operator long(FP value) => value._raw < 0 ? -(-value._raw >> 32) : value._raw >> 32;

        private static FP FromDouble(double value)
        {
            return new FP((long)Math.Round(value * OneRaw));
        }

        public static FP operator +(FP a, FP b) => new FP(a._raw + b._raw);
        public static FP operator -(FP a, FP b) => new FP(a._raw - b._raw);
        public static FP operator -(FP a) => new FP(-a._raw);
        public static FP operator *(FP a, FP b) => new FP((long)(((Int128)a._raw * b._raw) >> 32));

        // Division by zero saturates (like a float's infinity) instead of throwing.
        public static FP operator /(FP a, FP b)
        {
            if (b._raw == 0)
            {
                return new FP(a._raw < 0 ? long.MinValue : long.MaxValue);
            }
            return new FP((long)(((Int128)a._raw << 32) / b._raw));
        }

        public static bool operator ==(FP a, FP b) => a._raw == b._raw;
        public static bool operator !=(FP a, FP b) => a._raw != b._raw;
        public static bool operator <(FP a, FP b) => a._raw < b._raw;
        public static bool operator >(FP a, FP b) => a._raw > b._raw;
        public static bool operator <=(FP a, FP b) => a._raw <= b._raw;
        public static bool operator >=(FP a, FP b) => a._raw >= b._raw;

        public bool Equals(FP other) => _raw == other._raw;
        public override bool Equals(object obj) => obj is FP other && Equals(other);
        public override int GetHashCode() => _raw.GetHashCode();
        // Rounded to the 9 decimals the 32 fraction bits hold, so 0.1 prints as 0.1.
        public override string ToString() => Math.Round(ToDouble(), 9).ToString(CultureInfo.InvariantCulture);

        private sealed class Converter : JsonConverter<FP>
        {
            public override void WriteJson(JsonWriter writer, FP value, JsonSerializer serializer)
            {
                writer.WriteValue(value._raw);
            }

            // An integer is the raw value this converter writes; a decimal number is read as a value.
            public override FP ReadJson(JsonReader reader, Type objectType, FP existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Integer)
                {
                    return new FP(Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture));
                }
                return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
            }
        }
    }
}
