/*
 * Keeps one persistent VFX instance per scene object for a single VFX id, reference-counted so
 * that overlapping buffs share it. UpdateBuffVfx applies a signed change and spawns the instance
 * at the object's position. AddBuffVfx and RemoveBuffVfx move the count by one, and Add spawns an
 * instance that follows the object. PurgeBuffVfx stops it whatever the count. Whichever method
 * creates the entry decides whether the instance follows the object.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackPlayers;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    public class BuffVfxManager : IBuffVfxManager
    {
        private readonly string _vfxId;
        private readonly IVfxManager _vfxManager;
        private readonly Dictionary<ISceneObject, BuffTuple> _vfxMap;

        /// <summary>
        /// An instance and its reference count; the VFX is stopped and the entry removed once the
        /// count drops to 0 or below.
        /// </summary>
        private class BuffTuple
        {
            public VfxInstance VfxInstance;
            public int Count;
        }

        public BuffVfxManager(string vfxId, IVfxManager vfxManager)
        {
            _vfxId = vfxId;
            _vfxManager = vfxManager;
            _vfxMap = new Dictionary<ISceneObject, BuffTuple>();
        }

        /// <summary>
        /// Example: +2 spawns the instance and sets the count to 2, -1 leaves 1, and -3 brings it
        /// to -2 and stops it. A zero change does nothing, and a negative change for an object
        /// without an entry is ignored.
        /// </summary>
        public void UpdateBuffVfx(ISceneObject targetSceneObject, int changeCount)
        {
            BuffTuple buffTuple;
            if (changeCount > 0)
            {
                if (!_vfxMap.TryGetValue(targetSceneObject, out buffTuple))
                {
                    buffTuple = new BuffTuple
                    {
                        VfxInstance = _vfxManager.PlayVfxPersistentAtPosition(_vfxId, targetSceneObject),
                        Count = 0
                    };
                    _vfxMap.Add(targetSceneObject, buffTuple);
                }

                buffTuple.Count += changeCount;
            }
            else if (changeCount < 0)
            {
                if (_vfxMap.TryGetValue(targetSceneObject, out buffTuple))
                {
                    buffTuple.Count += changeCount;

                    if (buffTuple.Count <= 0)
                    {
                        buffTuple.VfxInstance.Stop();
                        _vfxMap.Remove(targetSceneObject);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one reference; only the first creates an instance, and that instance follows the
        /// object instead of staying where it spawned.
        /// </summary>
        public void AddBuffVfx(ISceneObject targetSceneObject)
        {
            BuffTuple buffTuple;
            if (!_vfxMap.TryGetValue(targetSceneObject, out buffTuple))
            {
                buffTuple = new BuffTuple
                {
                    VfxInstance = _vfxManager.PlayVfxPersistentAndFollow(_vfxId, targetSceneObject),
                    Count = 0
                };
                _vfxMap.Add(targetSceneObject, buffTuple);
            }

            buffTuple.Count++;
        }

        public void RemoveBuffVfx(ISceneObject targetSceneObject)
        {
            if (_vfxMap.TryGetValue(targetSceneObject, out var buffTuple))
            {
                buffTuple.Count--;

                if (buffTuple.Count <= 0)
                {
                    buffTuple.VfxInstance.Stop();
                    _vfxMap.Remove(targetSceneObject);
                }
            }
        }

        /// <summary>
        /// Stops and forgets the instance at once, however many references remain.
        /// </summary>
        public void PurgeBuffVfx(ISceneObject targetSceneObject)
        {
            if (_vfxMap.TryGetValue(targetSceneObject, out var buffTuple))
            {
                buffTuple.VfxInstance.Stop();
                _vfxMap.Remove(targetSceneObject);
            }
        }
    }
}
