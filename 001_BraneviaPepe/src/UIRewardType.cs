/// <summary>
/// A Enum type used to determine the type of reward for a UI element.
/// </summary>
public enum UIRewardType
{
	/// <summary>
	/// Order gives the numeric values; inserting before existing members renumbers the ones after.
	/// </summary>
	Gold,
	Gem,
	Trophy,
	Ticket,
	Material,
	XP,
	StartGatchaDefault,
	StartGatchaMaterial,
	Crates,
	CharacterCenter,
	CharacterEnd,
	GoldenTicket,
	Unknown,
	Energy,
    CampaignEnergy,
    ChallengeEnergy,
	/// <summary>
	/// Count sentinel; keep it last.
	/// </summary>
	MaxRewardType,
}
