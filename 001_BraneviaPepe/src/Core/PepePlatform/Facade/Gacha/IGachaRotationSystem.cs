/*
 * Timed gacha rotation: a countdown to the next rotation, a flag for whether the current gacha
 * rotates, RotateGacha with a waiting-for-server flag, and the OnGachaRotated event. The
 * configuration item is supplied through SetGachaConfigurationItem.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Gacha
{
	public interface IGachaRotationSystem
    {
        TimeSpan TimeLeftToNextRotation { get; }

        bool CurrentGachaHasRotation { get; }

        bool WaitingServerResponse { get; }

        event Action OnGachaRotated;

        void RotateGacha();

        void SetGachaConfigurationItem(PrioritizedModelReference gachaConfigurationItem);

        void StopGachaRotationTimer();
    }
}
