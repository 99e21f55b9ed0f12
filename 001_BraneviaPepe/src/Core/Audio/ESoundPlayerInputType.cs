namespace Branevia.Pepe.Core.Audio
{
	/// <summary>
	/// Enumaration designed to determine on what kind of action the play will be called.
	/// </summary>
	public enum ESoundPlayerInputType
	{
		OnClick,
		OnSelect
	}
}
