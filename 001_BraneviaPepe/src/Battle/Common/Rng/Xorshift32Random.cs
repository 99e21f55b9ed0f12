namespace Branevia.Pepe.Battle.Common.Rng
{
    /// <summary>
    /// Marsaglia's 32-bit xorshift generator. The same seed gives the same sequence on every
    /// machine, so a battle replays from its seed and inputs.
    /// </summary>
    public class Xorshift32Random : IRngProvider
    {
        /// <summary>
        /// Used for a seed of 0, since the generator stays at 0 forever from a zero state.
        /// </summary>
        private const uint _zeroSeedState = 2463534242;

        private uint _state;

        public Xorshift32Random(int seed)
        {
            _state = seed == 0 ? _zeroSeedState : (uint) seed;
        }

        private uint NextUInt()
        {
            uint x = _state;
            x ^= x << 13;
            x ^= x >> 17;
            x ^= x << 5;
            _state = x;
            return x;
        }

        /// <summary>
        /// A value from 0 to int.MaxValue - 1, as System.Random gives.
        /// </summary>
        public int Next()
        {
            return (int) (NextDouble() * int.MaxValue);
        }

        public int Next(int maxValue)
        {
            return (int) (NextDouble() * maxValue);
        }

        public int Next(int minValue, int maxValue)
        {
            return minValue + (int) (NextDouble() * ((long) maxValue - minValue));
        }

        /// <summary>
        /// A value from 0 (inclusive) to 1 (exclusive).
        /// </summary>
        public double NextDouble()
        {
            return NextUInt() / 4294967296.0;
        }

        public void NextBytes(byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = (byte) (NextUInt() >> 24);
            }
        }
    }
}
