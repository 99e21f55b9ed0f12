/*
 * Battle kinds; Competitive is zero and the default value.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Queue
{
	public enum BattleType
	{
		Competitive,
		Campaign
	}
}
