using System;

namespace Branevia.Pepe.Battle.Common
{
    /// <summary>
    /// The math the battle engine needs, without the engine's Mathf, so a battle runs anywhere.
    /// Rounding is to the nearest even number on a tie, as Mathf.RoundToInt does.
    /// </summary>
    public static class BattleMath
    {
        public static int Abs(int value) => Math.Abs(value);
        public static float Abs(float value) => Math.Abs(value);

        public static int Sign(long value) => Math.Sign(value);

        public static int Min(int a, int b) => a < b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;

        public static int Max(int a, int b) => a > b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;

        public static int Clamp(int value, int min, int max) => value < min ? min : (value > max ? max : value);
        public static float Clamp(float value, float min, float max) => value < min ? min : (value > max ? max : value);

        public static int RoundToInt(float value) => (int) Math.Round(value);
    }
}
