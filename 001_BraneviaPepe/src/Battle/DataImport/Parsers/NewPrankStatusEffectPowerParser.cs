/*
 * Reads a power value such as "12" or "5-10" into an Interval<int>, splitting on hyphens and
 * spaces and throwing ArgumentException for any other shape.
 */
using System;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.DataImport.Parsers
{
    public static class NewPrankStatusEffectPowerParser
    {
        public static Interval<int> Parse(string parameter)
        {
            // Empty parts are dropped, so "5 - 10" and "5-10" both give two parts. A string that
            // is empty or holds only separators gives no parts and reaches the default branch.
            string[] dmgNumbers = parameter.Split(new[] {'-', ' '}, StringSplitOptions.RemoveEmptyEntries);
            switch(dmgNumbers.Length)
            {
                case 1:                     
                    // A part that is not a number, such as "abc", throws.
                    if (!int.TryParse(dmgNumbers[0], out int intervalMin))
                        throw new ArgumentException("Invalid power value: \"" + parameter + "\"");
                    return new Interval<int>(intervalMin);    
                case 2:
                    if (!int.TryParse(dmgNumbers[0], out int intervalMin2) || !int.TryParse(dmgNumbers[1], out int intervalMax2))
                        throw new ArgumentException("Invalid power value: \"" + parameter + "\"");
                    return new Interval<int>(intervalMin2, intervalMax2);                   
                // Three or more parts, such as "1-2-3", also throw here.
                default:
                    throw new ArgumentException("Invalid power value: \"" + parameter + "\"");
            }
        }        
    }
}
