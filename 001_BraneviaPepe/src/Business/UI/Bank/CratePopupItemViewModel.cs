/*
 * Extends the bank card view model for the crate popup. SetData keeps the BankCardData wrapper and
 * passes only its inner bank data to the base. OnShow enables the assign button only when a crate
 * item is present, and it listens for crate-assigned messages until OnHide. Assigning calls the
 * card's CallCrate toward a serialized target transform, then loads the crate icon, marks the slot
 * as taken, may pull a crate from delivery and schedules a local notification for when the crate
 * can open. Normal and instant opening both run the base opener and then the card's own OpenCrate.
 */
using System;
using UnityEngine;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Bank
{
    public class CratePopupItemViewModel : BankViewModel
    {
        /// <summary>
        /// Target passed to the card's CallCrate. If it is unassigned, AssignCrate only runs the
        /// base behaviour.
        /// </summary>
        [SerializeField]
        private Transform _crateTargetTransform;
        
        public PropertyBinding<bool> ChooseDefendBankTutorialBinding;

        /// <summary>
        /// Wrapper given in SetData. It is null when the data is not a BankCardData, which leaves
        /// assign disabled and sends AssignCrate down the base-only path.
        /// </summary>
        private BankCardData _popupData;
        private MatchMakingFacade _match;


        public override void OnShow()
        {
            base.OnShow();

            Init();
            Messaging.MessageRouter.AddListener<UICrateAssignedMessage>(UICrateAssignedHandler);
        }

        public override void OnHide()
        {
            Messaging.MessageRouter.RemoveListener<UICrateAssignedMessage>(UICrateAssignedHandler);
        }

        private void Init()
        {
            // Reads _popupData, so SetData must have run before OnShow for the button to be
            // enabled.
            AssignButtonActive.Value = _popupData != null && _popupData.CrateItem != null;
            _match = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
        }

        public override void SetData(object data)
        {
            _popupData = data as BankCardData;
            // When data is not a BankCardData, the raw object goes to the base unchanged.
            base.SetData(_popupData != null ? _popupData.BankData : data);
        }

        public override void OnInfoButtonClick()
        {
            if (_crate == null)
            {
                return;
            }

            InfoButtonFacade infoButtonFacade = ServiceFactory.Instance.Resolve<InfoButtonFacade>();
            infoButtonFacade.ShowInfoPopup(OpenCrate, OpenInstantCrate, _crate, _bank, _selectedOpponent);
        }

        public override void AssignCrate()
        {
            if (_crateTargetTransform != null && _popupData != null && _popupData.CrateItem != null)
            {
                // The icon load, slot update, delivery request and notification happen only when
                // CallCrate reports success. A false result does nothing, not even the base call.
                if (_popupData.CallCrate(_crateTargetTransform))
                {
                    _assets.GetAssetFromAssetMapByType(_popupData.CrateItem.Name, _popupData.CrateItem.AssetsMap, OnCrateLoaded, EAssetType.Icon);

                    BankSlotFree.Value = false;

                    CrateFacade facade = ServiceFactory.Instance.Resolve<CrateFacade>();

                    // A new crate is requested from the delivery system only if none is pending
                    // and matchmaking is idle.
                    if(facade.NewCrate == null && _match.Status == EMatchmakingStatus.Idle)
                        facade.GetFromDeliverySystem();

                    base.AssignCrate();

                    MobileFacade mobileFacade = ServiceFactory.Instance.Resolve<MobileFacade>();

                    // Milliseconds become whole seconds by truncation, for example 90500 ms gives
                    // 90 seconds.
                    mobileFacade.ScheduleNotification(ELocalNotificationCategory.CrateOpen, (int)(_popupData.CrateItem.TimeToOpenMillis / 1000), _popupData.CrateItem.Name);
                }
            }
            else
            {
                base.AssignCrate();
            }
        }

        private void OnCrateLoaded(IAssetHandle obj)
        {
            var assetFacade = ServiceFactory.Instance.Resolve<Pepe.Common.Assets.AssetFacade>();
            var crateSprite = assetFacade.GetSpriteFromAssetHandle(obj);

            CrateIcon.Value = assetFacade.SafeLoadCrateSprite(crateSprite);
        }

        public override bool OpenCrate()
        {
            return OpenCrate(base.OpenCrate);
        }

        public override bool OpenInstantCrate()
        {            
            return OpenCrate(base.OpenInstantCrate);   
        }

        private bool OpenCrate(Func<bool> openMethod)
        {
            bool result = false;
            try
            {
                // This short-circuits: if the base opener returns false, the card's OpenCrate is
                // never called. A null _crate throws here and lands in the catch.
                result = openMethod() && _popupData != null && _popupData.OpenCrate(_crate.GameItem);
            }
            catch (NullReferenceException ex)
            {
                // On a null reference anywhere in the chain, the UI goes to the CITY_BUILDER state
                // and the result stays false.
                UIManager.Instance.ChangeState("CITY_BUILDER");
                Debug.LogException(ex);
            }
            return result;
        }

        private void UICrateAssignedHandler(UICrateAssignedMessage obj)
        {
            AssignButtonInteract.Value = false;
            RevengeButtonInteract.Value = false;
            InstantOpenButtonInteract.Value = false;
            OpenButtonInteract.Value = false;
        }
    }
}
