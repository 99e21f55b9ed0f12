using System;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.TopBar
{
    public class EventPointViewModel : ViewModel
    {
        #region Public Properties

        public ViewModel.PropertyBinding<string> PointAmount;
        public ViewModel.PropertyBinding<Sprite> IconSprite;
        public PropertyBinding<bool> ShowCard;

        #endregion

        #region Private Properties

        private float _showDelay;
        private float _timer;
        private float _hideDelay;
        private Action _pointCollectFeedback;

        #endregion

        public EventPointViewModel() { }


        /// <summary>
        /// Ignores data that is not an EventPoint; otherwise restarts the timer at zero, hides the
        /// card and copies the icon, amount, both delays and the collect callback from the model.
        /// </summary>
        public override void SetData(object data)
        {
            var model = data as EventPoint;

            if (model != null)
            {
                _timer = 0;
                ShowCard.Value = false;
                IconSprite.Value = model.Img;
                PointAmount.Value = model.PointAmount;
                _showDelay = model.ShowDelay;
                _hideDelay = model.HideDelay;
                _pointCollectFeedback = model.CollectPointFeedback;
            }
        }

        private void Update()
        {
            // The hide check runs first, so with ShowDelay 2 and HideDelay 1 the card never shows;
            // with 1 and 2 it shows from one second to two.
            if (_timer >= _hideDelay)
            {
                ShowCard.Value = false;
                _pointCollectFeedback();
            }
            else if (_timer >= _showDelay)
            {
                if (!ShowCard.Value)
                    ShowCard.Value = true;
            }

            // The timer is added after the checks, so the first frame after SetData sees zero.
            _timer += Time.deltaTime;
        }

        /// <summary>
        /// Deactivates the whole object, not just the card.
        /// </summary>
        public  void  Disable()
        {
            transform.gameObject.SetActive (false);
        }
    }
}
