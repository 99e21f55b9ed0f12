namespace Branevia.Pepe.Common.MVVM
{
    public enum EPepeUIMessages
    {
        /// <summary>
        /// Explicit values let related messages share a range, here 10 to 12 for level up.
        /// </summary>
        None = 0, 
        
        /// <summary>
        /// The message regarding the level up card has been clicked.
        /// Do not apply any logic.
        /// </summary>
        LevelUpClicked = 10,
        
        /// <summary>
        /// The level up card has been checked as clickable 
        /// and the player has confirmed level up.
        /// Proceed with backend and presenter logic to level up things.
        /// </summary>
        LevelUpConfirmClicked = 11,
        
        /// <summary>
        /// The player has cancelled level up.
        /// </summary>
        LevelUpCancelClicked = 12
    }
}
