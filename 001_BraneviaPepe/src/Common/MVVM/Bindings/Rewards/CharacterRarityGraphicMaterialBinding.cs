/*
 * Picks a material for a UI Graphic from a character's rarity, taking either a GICharacter or an
 * ECharacterRarity. The material comes from a ScriptableObject asset that holds one material per
 * rarity value.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.Rewards
{
  [RequireComponent(typeof(UnityEngine.UI.Graphic))]
  [BindingTypes(new[]
  {
    typeof(ECharacterRarity),
    typeof(GICharacter)
  })]
  public class CharacterRarityGraphicMaterialBinding : GraphicMaterialBinding
  {
    [SerializeField]
    private CharacterRarityMaterialSetup _setup;

    /// <inheritdoc />
    protected override void SetValue(object val)
    {
      Material material = null;

      // Null clears the material through the base binding without any lookup.
      if (val == null)
      {
        base.SetValue(null);
        return;
      }

      var giCharacter = val as GICharacter;

      if (giCharacter != null)
      {
        material = _setup.GetMaterial(giCharacter.Rarity);
      }
      else if (val is ECharacterRarity)
      {
        material = _setup.GetMaterial((ECharacterRarity)val);
      }

      // A value of any other type leaves material null, so the base binding receives null as well.
      base.SetValue(material);
    }
  }

  /// <summary>
  /// Character Rarity material relationship.
  /// </summary>
  [CreateAssetMenu(fileName = "CharacterRarityMaterialSetup_new", menuName = "ScriptableObject/CharacterRarityMaterialSetup")]
  public sealed class CharacterRarityMaterialSetup : ScriptableObject
  {
    [SerializeField, UsedImplicitly]
    private Material[] _materialsByRarity;

    /// <summary>
    /// Gets the material for the rarity.
    /// </summary>
    /// <param name="rarity">Character rarity.</param>
    /// <returns>The Unity material.</returns>
    public Material GetMaterial(ECharacterRarity rarity)
    {
      // The enum's integer value is the array index: a rarity of 2 reads element 2, and with only
      // two materials set it falls outside the array and yields null.
      int rarityIndex = (int)rarity;

      if (_materialsByRarity != null && rarityIndex >= 0 && rarityIndex < _materialsByRarity.Length)
      {
        return _materialsByRarity[rarityIndex];
      }

      return null;
    }
  }
}
