/*
 * Drives a character button: it shows one raid character's stats through bindable properties and a
 * 3D model loaded under _rootTransform, or resets everything to empty defaults. Subclasses call
 * InitializeBindingsWithCharRaidAttribs to fill the stats and request the model, and
 * OnCharacterLoad then receives the loaded instance. CharacterReady is false only while a model
 * load is pending. SetDataDefaultValues is the single reset path, used by SetCharacterButtonData
 * on null data and by OnHide. The loaded instance handle is owned here and is freed on reset or
 * when the load completes after the button is no longer active.
 */
using System.Diagnostics;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Common;
using Branevia.Pepe.Common.CharacterBuild;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Bank
{
  /// <summary>
  /// Carries whether discarding and opening are allowed after a crate is assigned;
  /// CratePopupBaseViewModel listens for it.
  /// </summary>
  public struct UICrateAssignedMessage
  {
    public bool DiscardEnabled { get; set; }
    public bool OpenEnabled { get; set; }
  }

  public abstract class CharacterButtonViewModel : ViewModel
  {
    [SerializeField] protected Transform _rootTransform = null;

    /// <summary>
    /// Camera passed with each loaded model to AttackerDefenderLoadHelper.ProcessCharacterInstance.
    /// </summary>
    [SerializeField] private Camera _localCamera = null;

    public PropertyBinding<int> Level = new PropertyBinding<int>();
    public PropertyBinding<int> EvoLevel = new PropertyBinding<int>();
    public PropertyBinding<Indexed2DValue> TazoIndex = new PropertyBinding<Indexed2DValue>();
    public PropertyBinding<int> Rarity = new PropertyBinding<int>();
    public PropertyBinding<int> QualityIndex = new PropertyBinding<int>();
    public PropertyBinding<int> Defense = new PropertyBinding<int>();
    public PropertyBinding<int> Power = new PropertyBinding<int>();
    public PropertyBinding<int> ComeBack = new PropertyBinding<int>();
    public PropertyBinding<bool> Enabled = new PropertyBinding<bool>();
    public PropertyBinding<bool> CharacterSelected = new PropertyBinding<bool>();
    public PropertyBinding<bool> CharacterReady = new PropertyBinding<bool>();
    public string CharacterId { get; protected set; }

    public BaseTownRaidCharAttribs CharRaidAttribs { get; private set; }

    public bool HasCharacter
    {
      // Non-null CharacterId is the only test; SetDataDefaultValues sets it back to null.
      get { return CharacterId != null; }
    }

    protected ICharacterInstanceHandle _characterInstanceHandle;

    protected bool CanInteract()
    {
      // Interaction is refused while the UI is in the LOADING_01 or NONE state.
      return !UIManagerUtils.IsAtAnyUIState("LOADING_01", "NONE");
    }
    protected void OnCharacterLoad(ICharacterInstanceHandle instanceHandle)
    {
      // The load may finish after the button was hidden or disabled, so the new instance and any
      // previous one are both freed instead of being shown.
      if (!isActiveAndEnabled)
      {
        AttackerDefenderLoadHelper.FreeCharacter(instanceHandle);
        AttackerDefenderLoadHelper.FreeCharacter(_characterInstanceHandle);
        _characterInstanceHandle = null;
        return;
      }

      // The stored handle is passed by ref, so the helper can replace it with the new instance.
      AttackerDefenderLoadHelper.ProcessCharacterInstance(CharacterId, instanceHandle, ref _characterInstanceHandle, _localCamera);
      CharacterReady.Value = true;
    }

    public bool SetCharacterButtonData(object data)
    {
      base.SetData(data);
      // Always ready here; only InitializeBindingsWithCharRaidAttribs marks a load as pending.
      CharacterReady.Value = true;

      if (data == null)
      {
        SetDataDefaultValues();
        return false;
      }

      // Returns true only for non-null data on an active GameObject.
      if (!gameObject.activeSelf)
      {
        return false;
      }

      return true;
    }

    public override void OnHide()
    {
      SetDataDefaultValues();
      base.OnHide();
    }
    protected void InitializeBindingsWithCharRaidAttribs(BaseTownRaidCharAttribs baseTownRaidCharAttribs)
    {
      CharRaidAttribs = baseTownRaidCharAttribs;

      if (CharRaidAttribs == null)
      {
        UnityEngine.Debug.LogError("[CharacterButtonViewModel::InitializeBindingsWithCharRaidAttribs] CharRaidAttribs is NULL!");
        return;
      }

      // Stays false until OnCharacterLoad receives the model built below.
      CharacterReady.Value = false;

      CharacterId = CharRaidAttribs.GameItemId;

      CharacterObjectFactoryUnlock characterObjectFactory = ServiceFactory.Instance.Resolve<CharacterObjectFactoryUnlock>();

      characterObjectFactory.BuildCharacter(CharRaidAttribs.GameItemId, OnCharacterLoad, _rootTransform, characterObjectFactory.CharacterLayer, CharRaidAttribs.Skin);
      Enabled.Value = true;
      CharacterSelected.Value = true;

      Level.Value = CharRaidAttribs.Level;
      EvoLevel.Value = CharRaidAttribs.Evolution;
      TazoIndex.Value = ServiceFactory.Instance.Resolve<CharacterFacade>().GetTazoIndex(CharRaidAttribs.Rarity, CharRaidAttribs.Evolution);
      // Quality is one-based and the index is zero-based, e.g. Quality 1 gives QualityIndex 0.
      QualityIndex.Value = CharRaidAttribs.Quality - 1;
      ComeBack.Value = CharRaidAttribs.ComebackChance;
      Rarity.Value = CharRaidAttribs.Rarity;
      Power.Value = CharRaidAttribs.Power;
      Defense.Value = CharRaidAttribs.Defense;
    }

    protected void SetDataDefaultValues()
    {
      AttackerDefenderLoadHelper.FreeCharacter(_characterInstanceHandle);
      _characterInstanceHandle = null;
      CharacterId = null;
      CharacterReady.Value = true;
      Enabled.Value = false;
      Defense.Value = 0;
      ComeBack.Value = 0;
      CharacterSelected.Value = false;
      Level.Value = 0;
      EvoLevel.Value = 0;
      TazoIndex.Value = new Indexed2DValue(0, 0);
      Rarity.Value = 0;
      QualityIndex.Value = 0;
      Defense.Value = 0;
      Power.Value = 0;
      CharRaidAttribs = null;
    }

    protected void DoOnHold()
    {
      if (!HasCharacter)
      {
        return;
      }
      // Selects this character in the collection before switching to its detail state.
      ServiceFactory.Instance.Resolve<CollectionFacade>().SelectCharacter(CharacterId);
      Branevia.UI.Base.UIManager.Instance.ChangeState("COLLECTION_RESUME");
    }
  }
}
