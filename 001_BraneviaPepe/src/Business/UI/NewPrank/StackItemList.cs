/*
 * Names PoolableList over CharacterBuffStackItem as a concrete serializable type.
 */
using System;

using Branevia.Patterns.ObjectPool;

using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
  [Serializable]
  public class StackItemList : PoolableList<CharacterBuffStackItem> {}
}
