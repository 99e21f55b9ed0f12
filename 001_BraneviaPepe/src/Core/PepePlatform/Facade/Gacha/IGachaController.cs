/*
 * Gacha controller contract: select a gacha by tag, read its current and next gacha, its spin
 * cost, its recipe and its last drop, then check CanSpin and open it. Lock and reset methods and
 * the OnGachaChanged tag event cover the rest of its state. It extends IDisposable, so whoever
 * holds an instance must call Dispose.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Gacha
{
    public interface IGachaController : IDisposable
    {
        GIGacha CurrentGacha { get; }

        GIGacha NextGacha { get; }

        GachaDropMessage LastGachaDrop { get; }

        GIBaseItem CostResource { get; }

        GIRecipeOpenGacha SpinGachaRecipe { get; }

        int CostResourceAmountToSpin { get; }

        string CurrentGachaTag { get; }

        bool WaitingGachaDrop { get; }
        
        event Action<string> OnGachaChanged;

        PrioritizedModelReference SelectGacha(string gachaTag);

        GIRecipeOpenGacha GetRecipeForGachaId(string gachaId);

        bool OpenGacha();

        bool CanSpin();

        void SetLockState(bool locked);

        void ResetGacha();

        void ResetLock();
    }
}
