/*
 * Drives a prank battle: for the current maestro state it yields flow events, takes the chosen
 * target and skill as input, exposes the model and is disposable.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow
{
  public interface IPrankFlow : IDisposable
  {
    PrankModel PrankModel { get; }
    IEnumerable<BasePrankFlowEvent> HandleCurrentState(EPrankMaestroStates currentState);
    void SetInput(PrankCharacter target, string skill);
  }
}
