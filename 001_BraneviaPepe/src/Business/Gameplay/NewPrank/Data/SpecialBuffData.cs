namespace Branevia.Pepe.Business.Gameplay.NewPrank.Data
{
    /// <summary>
    /// The buff a special skill gives.
    /// </summary>
    public class SpecialBuffData : BuffData
    {
        public string SpecialBuffSkillId;
    }
}
