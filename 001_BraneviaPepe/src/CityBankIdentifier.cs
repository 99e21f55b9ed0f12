using Branevia.Pepe.Business.Gameplay.Inventory;
using JetBrains.Annotations;
using UnityEngine;


/// <summary>
/// Stored on bank instances that will generate currency automatically.
/// </summary>
public class CityBankIdentifier : MonoBehaviour
{
    /// <summary>
    /// Player item id of the bank this object represents.
    /// </summary>
    public string PlayerItemBankId;
}
