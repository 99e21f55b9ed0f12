/*
 * Shows one of three world-space markers above a city bank: a siren, a shield or a crate glow. The
 * choice follows the status carried by bank update messages, and messages for other banks are
 * ignored. Start spawns the three prefabs as children, subscribes to the router and reads this
 * bank's id from a parent identifier. A Busy bank gets the glow only once its crate's open time
 * has passed, either at once or through a scheduled callback. Each frame the shield is rescaled
 * from the camera zoom.
 */
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
    [RequireComponent(typeof(Canvas))]
    public class CityBankWarningUpdater : MonoBehaviour
    {
        [SerializeField] private GameObject _sirenWarningPrefab;
        [SerializeField] private GameObject _shieldWarningPrefab;
        [SerializeField] private GameObject _crateGlowPrefab;

        private GameObject _sirenWarning;
        private GameObject _shieldWarning;
        private GameObject _crateGlow;
        private string _thisBankPlayerId;
        private Transform _sirenWarningTransform;
        private float _lastCameraZoom;
        private BankDataInfo             _bankData;
        private ActionScheduler          _actionScheduler;
        /// <summary>
        /// Tag under which ready-to-open callbacks are scheduled; OnDestroy cancels by this tag.
        /// </summary>
        private const string _actionSchedulerTag = "SetNotificationsToReadyToOpen";

        /// <summary>
        /// Shield scale range mapped over camera zoom in Update. Lerp clamps zoom to 0..1, so zoom
        /// 0.5 gives 0.625 + 0.5 × 0.875 = 1.0625.
        /// </summary>
        [SerializeField] private float _maxShieldScale = 1.5f;
        [SerializeField] private float _minShieldScale = 0.625f;

        #region MonoBehaviour Functions

        private void Start()
        {
            _sirenWarning = Instantiate(_sirenWarningPrefab, transform);
            _shieldWarning = Instantiate(_shieldWarningPrefab, transform);
            _crateGlow = Instantiate(_crateGlowPrefab, transform);
            
            Messaging.MessageRouter.AddListener<CityBankUpdatedMessage>(OnRevengeStateChangedReceived);
            
            _actionScheduler = ServiceFactory.Instance.Resolve<ActionScheduler>();

            // Requires a CityBankIdentifier on this object or a parent; its id is matched against
            // each incoming message.
            _thisBankPlayerId = GetComponentInParent<CityBankIdentifier>().PlayerItemBankId;

            GetComponent<Canvas>().worldCamera = Camera.main;
        }
        
        private void OnDestroy()
        {
            Messaging.MessageRouter.RemoveListener<CityBankUpdatedMessage>(OnRevengeStateChangedReceived);
            _actionScheduler.CancelScheduledActionsByTag(_actionSchedulerTag);
        }

        private void Update()
        {
            // Skips work while zoom is unchanged; _lastCameraZoom starts at 0, so the shield is
            // first scaled once zoom differs from 0.
            if (_lastCameraZoom == TouchCamera.TouchCameraInst.CurrentZoom)
            {
                return;
            }
            _lastCameraZoom = TouchCamera.TouchCameraInst.CurrentZoom;

            var scale = Mathf.Lerp(_minShieldScale, _maxShieldScale, _lastCameraZoom);
            var shieldScale = new Vector3(scale, scale, scale);
            _shieldWarning.transform.localScale = shieldScale;
        }

        #endregion
        
        #region Internal Functions

        private void OnRevengeStateChangedReceived(CityBankUpdatedMessage obj)
        {
            if (obj.BankData.PlayerItemId != _thisBankPlayerId)
            {
                return;
            }
            
            // Kept so the delayed callback can re-read the status when it fires.
            _bankData = obj.BankData;
            if (obj.BankData.Status == BankSlotStatus.Revenge)
            {
                _sirenWarning.SetActive(true);
                _shieldWarning.SetActive(false);
                _crateGlow.SetActive(false);
            }
            else if (obj.BankData.Status == BankSlotStatus.UnderAttack)
            {
                _sirenWarning.SetActive(false);
                _shieldWarning.SetActive(true);
                _crateGlow.SetActive(false);
            }
            else if (obj.BankData.Status == BankSlotStatus.Busy)
            {
                // A negative time to open means the crate is already openable, so the glow appears
                // now; otherwise the value is divided by 1000 for the scheduler delay. Until then
                // the Busy branch leaves the current markers as they are.
                if (obj.BankData.GetCrate().GetTimeToOpen() < 0L)
                {
                    SetNotificationsToReadyToOpen();
                }
                else
                {
                    _actionScheduler.ScheduleAction(obj.BankData.Id, _actionSchedulerTag, obj.BankData.GetCrate().GetTimeToOpen() / 1000.0, SetNotificationsToReadyToOpen);
                }
            }
            else
            {
                _sirenWarning.SetActive(false);
                _shieldWarning.SetActive(false);
                _crateGlow.SetActive(false);
            }
        }

        private void SetNotificationsToReadyToOpen()
        {
            // Runs at once or from the scheduler; the status is checked again because a later
            // message for this bank may have replaced _bankData with a non-Busy one before the
            // delay ran out.
            if (_bankData == null)
            {
                return;
            }

            if (_bankData.Status == BankSlotStatus.Busy)
            {
                _sirenWarning.SetActive(false);
                _shieldWarning.SetActive(false);
                _crateGlow.SetActive(true);
            }
        }

        #endregion
    }
}
