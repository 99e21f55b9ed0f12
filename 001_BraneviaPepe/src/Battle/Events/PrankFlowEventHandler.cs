/*
 * Handler signature for battle flow events: a sender and a PrankFlowEventArgs.
 */
using System;

using Branevia.Pepe.Battle.Events;

namespace Branevia.Pepe.Battle.Events
{
    public delegate void PrankFlowEventHandler(Object sender, PrankFlowEventArgs e);
}
