namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
	/// <summary>
	/// Defines the step type, there are different services watching specific one.
	/// </summary>
	public enum ETutorialStepType
	{
		Basics,
		Intro,
		Contextual,
		Gacha
	}
}
