namespace Branevia.Pepe.Business.Gameplay.NewPrank.Data
{
    /// <summary>
    /// The buff a boss skill gives.
    /// </summary>
    public class BossBuffData : BuffData
    {
        public string BossBuffSkillId;
    }
}
