/*
 * Battle setup handed over through the state manager. Id, name and defender stat arrays are read
 * in parallel by index. Region has a fixed default when not set.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Maestro
{
    public class PrankMaestroInput
    {
        public int Seed;
        public string[] AttackerIds;
        public string[] AttackerNames;
        public string[] DefenderIds;
        public string[] DefenderNames;
        public int[] DefenderLevels;
        public int[] DefenderEvoLevels;
        public int[] DefenderQualities;
        public int[] AttackerSkins;
        public int[] DefendersSkins;
        public string InjectedSkill;
        public string Region = "7776e9d7-126f-4913-818e-96f920aa578a";
    }
}
