/*
 * Turns one GachaInfoItem into display bindings. SetData casts the incoming object and UpdateInfo
 * fills the name, amount range, evo level and flags. It looks up the game item through
 * GameItemFacade and, for characters, the tazo index through CharacterFacade.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.GachaInfo
{
  public class GachaInfoItemViewModel : ViewModel
  {
    public PropertyBinding<string> Name;
    public PropertyBinding<string> Amount;
    public PropertyBinding<int> EvoLevel;
    public PropertyBinding<bool> IsCharacter;
    public PropertyBinding<GICharacter> CharacterGameItem;
    public PropertyBinding<GIModel> GameItem;

    public PropertyBinding<Indexed2DValue> TazoIndex;
    public PropertyBinding<bool> IsSpecialDrop;

    private GachaInfoItem _infoItem;

    public GachaInfoItemViewModel()
    {
            
    }

    public override void SetData(object data)
    {
      _infoItem = data as GachaInfoItem;
      UpdateInfo(_infoItem);
    }

    private void UpdateInfo(GachaInfoItem infoItem)
    {
      GameItemFacade gameItemFacade = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
      // For character pieces, GachaInfoViewModel stores the character's id in ItemId, so this
      // lookup returns the character item rather than the piece. That is why the CharacterGameItem
      // cast below can succeed.
      GIBaseItem characterPiece = gameItemFacade.GetGameItemById(infoItem.ItemId, GameItemType.Unknown);
      Name.Value = infoItem.Name;
      // Always shown as a range, even when both ends match: Min 2 and Max 5 give "2 - 5", and Min
      // 3 and Max 3 give "3 - 3".
      Amount.Value = infoItem.Min + " - " + infoItem.Max;
      GameItem.Value = characterPiece;
      EvoLevel.Value = infoItem.EvoLevel;
      if (infoItem.IsCharacter)
      {
        var characterFacade = Frictionless.ServiceFactory.Instance.Resolve<CharacterFacade>();
        // TazoIndex is only set for characters, so a non-character keeps whatever value it held
        // before.
        TazoIndex.Value = characterFacade.GetTazoIndexByCharacterId(characterPiece.Id, 1);
      }

      IsCharacter.Value = infoItem.IsCharacter;
      IsSpecialDrop.Value = infoItem.IsSpecialDrop;
      // For items that are not a GICharacter the cast fails and the binding becomes null.
      CharacterGameItem.Value = characterPiece as GICharacter;
    }
  }
}
