/*
 * Abstracts a random source with the same call shapes as System.Random: Next, NextDouble and
 * NextBytes.
 */
namespace Branevia.Pepe.Battle.Common.Rng
{
    public interface IRngProvider
    {
        int Next();
        int Next(int maxValue);
        int Next(int minValue, int maxValue);
        double NextDouble();
        void NextBytes(byte[] buffer);
    }
}
