/*
 * Supplies the shared plumbing for command processors. The public ExecuteCommand(args, sender)
 * first records whether the sender is the current "attacker" or "defender" object, then calls the
 * subclass's ExecuteCommand(args). When helpers are excluded, scene lookups map those two names to
 * "currentattacker" and "currentdefender". Helper lookups try the name with the sender's role as a
 * prefix first, then the plain name. For example, "camera" sent by the current defender resolves
 * "defendercamera" when that object exists. The prefix stays on the instance between commands.
 */
using System;
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
    public abstract class BaseCommandProcessor : ICommandProcessor
    {
        private const string    _attackerParameter = "attacker";
        private const string    _defenderParameter = "defender";

        protected readonly IPrankViewManager _prankViewManager;

        protected abstract void ExecuteCommand(IList<string> args);

        /// <summary>
        /// A command with a null sender leaves this at its previous value. Helper lookups then
        /// reuse the prefix of the last sender seen.
        /// </summary>
        private string _senderPrefix = string.Empty;

        protected BaseCommandProcessor(IPrankViewManager prankViewManager)
        {
            _prankViewManager = prankViewManager;
        }

        protected ISceneObject GetSceneObject(
            string objId,
            bool excludeHelpers = true)
        {
            // Without helper exclusion the id passes through unchanged. The role mapping below
            // applies only when helpers are excluded.
            if (!excludeHelpers)
            {
                return _prankViewManager.GetSceneObject(objId, false);
            }

            if (string.Equals(objId, _attackerParameter, StringComparison.InvariantCultureIgnoreCase))
            {
                objId = "currentattacker";
            }
            else if (string.Equals(objId, _defenderParameter, StringComparison.InvariantCultureIgnoreCase))
            {
                objId = "currentdefender";
            }

            return _prankViewManager.GetSceneObject(objId, true);
        }

        protected void GetSceneObjects(
            string sceneObjectId,
            bool excludeHelpers,
            IList<ISceneObject> list)
        {
            if (excludeHelpers)
            {
                if (string.Equals(sceneObjectId, _attackerParameter, StringComparison.InvariantCultureIgnoreCase))
                {
                    sceneObjectId = "currentattacker";
                }
                else if (string.Equals(sceneObjectId, _defenderParameter, StringComparison.InvariantCultureIgnoreCase))
                {
                    sceneObjectId = "currentdefender";
                }
                _prankViewManager.GetSceneObjects(sceneObjectId, true, list);

            }
            else
            {
                _prankViewManager.GetSceneObjects(sceneObjectId, false, list);
            }
        }


        protected IHelperComponent GetHelper(
            string objId)
        {
            // Example: with prefix "defender" and objId "camera", the method looks up
            // "defendercamera" first. It looks up "camera" only if that returns null. A found
            // object without an IHelperComponent yields null.
            ISceneObject helper = _prankViewManager.GetSceneObject(_senderPrefix + objId, false) ?? _prankViewManager.GetSceneObject(objId, false);
            return (helper != null ? helper.GetSceneComponentOfType<IHelperComponent>() : null);
        }

        protected void GetHelpers(
            string objId,
            IList<IHelperComponent> list)
        {
            // The pooled list is disposed at the end of the using block. Only the components added
            // to the caller's list outlive this call.
            using (PooledList<ISceneObject> sceneObjects = PooledList<ISceneObject>.Get())
            {
                _prankViewManager.GetSceneObjects(_senderPrefix + objId, false, sceneObjects);

                // The plain name is tried only when the prefixed name matched nothing, so prefixed
                // and plain matches are never mixed.
                if (sceneObjects.Count <= 0)
                {
                    _prankViewManager.GetSceneObjects(objId, false, sceneObjects);
                }

                for (int i = 0; i < sceneObjects.Count; ++i)
                {
                    IHelperComponent helper = sceneObjects[i].GetSceneComponentOfType<IHelperComponent>();

                    if (helper != null)
                    {
                        list.Add(helper);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the prefixed name only if an object by that name exists. This follows the same
        /// lookup order as GetHelper.
        /// </summary>
        protected string GetHelperName(string objId)
        {
            if (_prankViewManager.GetSceneObject(_senderPrefix+objId, false)!= null)
            {
                return (_senderPrefix + objId);
            }
            return objId;
        }

        /// <summary>
        /// Compares identifiers with the objects registered as "currentattacker" and
        /// "currentdefender". A sender matching neither gets an empty prefix.
        /// </summary>
        private string GetPrefix(ISceneObject sender)
        {
            ISceneObject attacker = _prankViewManager.GetSceneObject("currentattacker", true);
            ISceneObject defender =  _prankViewManager.GetSceneObject("currentdefender", true);

            if (attacker != null && attacker.Identifier == sender.Identifier)
            {
                return _attackerParameter;
            }
            if (defender != null && defender.Identifier == sender.Identifier)
            {
                return _defenderParameter;
            }
            return string.Empty;
        }

        public void ExecuteCommand(IList<string> args, ISceneObject sender)
        {
            if (sender != null)
            {
                _senderPrefix = GetPrefix(sender);
            }
            ExecuteCommand(args);
        }

        public virtual void Dispose() { }
    }
}
