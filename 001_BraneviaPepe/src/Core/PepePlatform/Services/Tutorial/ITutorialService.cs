/*
 * Declares the tutorial sub-service contract: requests to start, complete or skip a tutorial step,
 * each with an optional success callback, plus queries for pending steps and for a step's data by
 * item id.
 */
using System;
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Pepe.Client.Services.Service.Stuff;
using Pepe.Client.Services.Transport.Stuff.Tutorial;

namespace Branevia.Pepe.Core.PepePlatform.Services.Tutorial
{
    public abstract class ITutorialService : IClientSubService
    {
        protected ITutorialService(ClientServices pParent) : base(pParent)
        {
        }
        
        public abstract void RequestTutorialStepStart(PlayerItemTutorialStep step, Action onSuccess = null);
        public abstract void RequestTutorialStepComplete(PlayerItemTutorialStep step, int index, Action onSuccess = null);
        public abstract void RequestTutorialStepSkip(PlayerItemTutorialStep step, Action onSuccess = null);
        public abstract bool HasPendingSteps();
        public abstract TutorialStepData GetStepData(string stepItemId);
    }
}
