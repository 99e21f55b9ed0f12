/*
 * Checks the battle_energy periodic reward on the shared game. The test waits until the game
 * raised a PeriodicRewardMessage for battle_energy. It then compares the client inventory with the
 * server's stored player models: a quantity of 5 with the limit reached on both sides. The refill
 * schedule's LastUpdate must be the same on both sides and lie within 120000 of the server clock's
 * Now.
 */
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Player.Item.Reward.Periodic;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The periodic reward that a new player gets on the way home (PeriodicRewardOnline).</summary>
    [Collection("Engine")]
    public class PeriodicRewardTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        public PeriodicRewardTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ANewPlayerGetsTheScheduledBattleEnergyAtItsCapWithTheServersTime()
        {
            var inventory = ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>();
            // The message comes from the fixture's record of raised messages, so it may already be
            // there when the test starts.
            Assert.True(_game.RunUntil(() => _game.Messages.OfType<PeriodicRewardMessage>().Any(m => m.ItemId == "battle_energy")), "no PeriodicRewardMessage");

            PeriodicRewardMessage message = _game.Messages.OfType<PeriodicRewardMessage>().Single(m => m.ItemId == "battle_energy");
            Assert.True(message.LimitReached);
            Assert.Equal(5, inventory.GetItemByItemId("battle_energy").Quantity);
            TScheduledPeriodicReward schedule = _game.Player.Models.ScheduledPeriodicRewardListResponse.ScheduledPeriodicRewardList.Single(r => r.ItemId == "battle_energy_refill");
            Assert.Equal(5, _game.Player.Models.PlayerTokenListResponse.PlayerTokenList.Single(t => t.ItemId == "battle_energy").Quantity);
            var client = (PlayerScheduledPeriodicReward)inventory.GetItemByItemId("battle_energy_refill");
            Assert.Equal(schedule.LastUpdate, client.LastUpdate);
            // LastUpdate lies between Now() - 120000 and Now() on the server clock, so it was set
            // during this run.
            Assert.InRange(schedule.LastUpdate, _game.Server.State.Now() - 120000, _game.Server.State.Now());
        }
    }
}
