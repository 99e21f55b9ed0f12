/*
 * Turns each selection call into one message on MessageRouter and keeps no state, so each
 * PepeUIView selection method ends in exactly one raised message. Attacker and defender selection
 * each have set, show and hide messages; defender selection also carries transition and nemesis
 * flags, and target pings and rejected picks have their own messages. The four structs at the end
 * are marker types with no instance fields, each with a static Instance that holds a default
 * value.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI
{
    public class SelectionController : ISelectionController
    {
        public void SetSelectedAttacker(ISceneObject sceneObject)
        {
            MessageRouter.RaiseMessage(new SetSelectedAttacker {SelectedAttacker = sceneObject});
        }

        public void ShowAttackerSelection()
        {
            MessageRouter.RaiseMessage(new ShowAttackerSelection());
        }

        public void HideAttackerSelection()
        {
            MessageRouter.RaiseMessage(new HideAttackerSelection());
        }

        /// <summary>
        /// skipTransition and isNemesis are copied into the message unchanged; this class decides
        /// neither.
        /// </summary>
        public void SetSelectedDefender(ISceneObject sceneObject, bool skipTransition, bool isNemesis)
        {
            MessageRouter.RaiseMessage(new SetSelectedDefender
                                       {
                                           SelectedDefender = sceneObject,
                                           SkipTransition = skipTransition,
                                           IsNemesis = isNemesis
                                       });
        }

        public void ShowDefenderSelection()
        {
            MessageRouter.RaiseMessage(new ShowDefenderSelection());
        }

        public void HideDefenderSelection()
        {
            MessageRouter.RaiseMessage(new HideDefenderSelection());
        }

        public void PingPrankTargets(IList<ISceneObject> alliedSceneObjects, IList<ISceneObject> enemySceneObjects, IList<ISceneObject> nemesisSceneObjects)
        {
            // The three lists are put into one PingPrankTargets message, keeping each group under
            // its own field.
            MessageRouter.RaiseMessage(new PingPrankTargets {AlliedTargets = alliedSceneObjects, EnemyTargets = enemySceneObjects, NemesisTargets = nemesisSceneObjects});
        }

        /// <summary>
        /// Argument names change in the message: currentDefender becomes SelectedTarget and
        /// invalidDefender becomes InvalidTarget.
        /// </summary>
        public void InvalidDefenderSelection(ISceneObject currentDefender, ISceneObject invalidDefender)
        {
            MessageRouter.RaiseMessage(new InvalidDefenderSelection {SelectedTarget = currentDefender, InvalidTarget = invalidDefender});
        }
    }
    
    /// <summary>
    /// Instance is a static field, not readonly, holding a default value; the methods above build
    /// new values with new instead, and for a struct with no instance fields the two are equal.
    /// </summary>
    public struct ShowDefenderSelection
    {
        public static ShowDefenderSelection Instance = new ShowDefenderSelection();
    }

    public struct HideDefenderSelection
    {
        public static HideDefenderSelection Instance = new HideDefenderSelection();
    }

    public struct ShowAttackerSkills
    {
        public static ShowAttackerSkills Instance = new ShowAttackerSkills();
    }

    public struct HideAttackerSkills
    {
        public static HideAttackerSkills Instance = new HideAttackerSkills();
    }
}
