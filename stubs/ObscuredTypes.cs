// Replacement for the anti-cheat package's obscured types (CodeStage.AntiCheat.ObscuredTypes):
// each value is kept XORed with a random key of its own, so the plain number is never in memory.
// Serializable, converting to and from its plain type.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        private int key;
        private int hidden;

        public ObscuredInt(int value)
        {
            key = Random.Shared.Next();
            hidden = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.hidden ^ value.key; }

        public static ObscuredInt operator ++(ObscuredInt value) { return (int)value + 1; }
        public static ObscuredInt operator --(ObscuredInt value) { return (int)value - 1; }

        public override string ToString() { return ((int)this).ToString(); }
    }

    [Serializable]
    public struct ObscuredLong
    {
        private long key;
        private long hidden;

        public ObscuredLong(long value)
        {
            key = Random.Shared.NextInt64();
            hidden = value ^ key;
        }

        public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
        public static implicit operator long(ObscuredLong value) { return value.hidden ^ value.key; }

        public override string ToString() { return ((long)this).ToString(); }
    }

    [Serializable]
    public struct ObscuredFloat
    {
        private int key;
        private int hidden;

        public ObscuredFloat(float value)
        {
            key = Random.Shared.Next();
            hidden = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return BitConverter.Int32BitsToSingle(value.hidden ^ value.key); }

        public override string ToString() { return ((float)this).ToString(); }
    }
}
