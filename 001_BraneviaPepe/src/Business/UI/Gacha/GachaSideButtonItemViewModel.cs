/*
 * Slot that holds one gacha side button, instantiating the regional or premium prefab once the
 * button image is available. If SetData arrives without an image, the slot shows a loading state
 * and waits for a GachaSideButtonLoadedMessage with the same tag. Disabling clears the data and
 * destroys the instance, so the slot needs new data after it is enabled again.
 */
using Branevia.Messaging;
using Branevia.Pepe.Common.MVVM;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha
{
    public class GachaSideButtonItemViewModel : ViewModel
    {
        public PropertyBinding<bool> IsLoading = new PropertyBinding<bool>();

        public GameObject RegionalButton;
        public GameObject PremiumButton;

        private GachaSideButtonData _sideButtonData;
        private GameObject _buttonInstance;

        public override void SetData(object data)
        {
            // The base receives the data even when it is not GachaSideButtonData.
            base.SetData(data);

            _sideButtonData = data as GachaSideButtonData;
            if (_sideButtonData == null)
            {
                Debug.LogWarning("GachaSideButtonItemViewModel received null data.", this);
                return;
            }

            if (_sideButtonData.SideButtonImage != null)
                InstantiateButton();
            else
                IsLoading.Value = true;
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            // The slot listens only while enabled, so a loaded message sent while it is disabled
            // is missed.
            MessageRouter.AddListener<GachaSideButtonLoadedMessage>(OnGachaSideButtonLoaded);
        }
        [UsedImplicitly]
        private void OnDisable()
        {
            MessageRouter.RemoveListener<GachaSideButtonLoadedMessage>(OnGachaSideButtonLoaded);
            _sideButtonData = null;
            Destroy(_buttonInstance);
        }

        private void OnDestroy()
        {
            if (_sideButtonData != null)
            {
                _sideButtonData = null;
                Destroy(_buttonInstance);
            }
        }

        private void OnGachaSideButtonLoaded(GachaSideButtonLoadedMessage obj)
        {
            if (_sideButtonData == null)
                return;

            // Messages for other gachas are ignored, and the image is checked on this slot's own
            // data.
            if (_sideButtonData.GachaTag != obj.LoadedSideButtonData.GachaTag)
                return;

            if (_sideButtonData.SideButtonImage == null)
                return;

            InstantiateButton();
        }

        public void InstantiateButton()
        {
            Destroy(_buttonInstance);

            _buttonInstance = Instantiate(_sideButtonData.IsRegional ? RegionalButton : PremiumButton);
            // Passing false for worldPositionStays keeps the prefab's local layout under this
            // slot.
            _buttonInstance.transform.SetParent(transform, false);

            var vm = _buttonInstance.GetComponent<ViewModel>();
            // Without a ViewModel the instance stays inactive and IsLoading keeps its value.
            if (vm == null)
            {
                Debug.LogError("Instantiated object doesn't have a ViewModel.", this);
                return;
            }

            // The data goes in before SetActive and OnShow, so the child is shown only after it
            // has its data.
            vm.SetData(_sideButtonData);
            _buttonInstance.SetActive(true);
            vm.OnShow();

            IsLoading.Value = false;
        }
    }
}
