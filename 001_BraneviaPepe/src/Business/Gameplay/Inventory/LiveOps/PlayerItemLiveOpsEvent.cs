using System;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event;

namespace Branevia.Pepe.Business.Gameplay.Inventory.LiveOps
{
    /// <summary>
    /// A timed event the player takes part in. Its state moves Preview, Started, Claim, End as the
    /// server's clock passes the event's dates (server milliseconds; 0 when the event has no such
    /// date).
    /// </summary>
    [Serializable]
    public class PlayerItemLiveOpsEvent : PlayerItem, IComparable<PlayerItemLiveOpsEvent>
    {
        public long StartDate;
        public long StartedDate;
        public long PreviewDelta;
        public long EndDate;
        public long ClaimDate;

        /// <summary>
        /// The state the server reported, and the state as the clock has moved it since.
        /// </summary>
        protected ELiveOpsEventState _originalState;
        protected ELiveOpsEventState _currentState;

        public PlayerItemLiveOpsEvent()
        {
            Type = EPlayerItemType.LiveOpsEvent;
        }

        public PlayerItemLiveOpsEvent(TPlayerLiveOpsEvent obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.LiveopsEventId;
            Quantity = 1;
            StartDate = obj.StartDate;
            StartedDate = obj.StartedDate;
            PreviewDelta = obj.PreviewDelta;
            EndDate = obj.EndDate;
            ClaimDate = obj.ClaimDate;
            _originalState = ThriftEnumConversion.ToELiveOpsEventState(obj.State);
            _currentState = _originalState;
        }

        public bool HasPreviewDate
        {
            get { return HasStartDate && PreviewDelta > 0; }
        }

        public bool HasStartDate
        {
            get { return StartDate > 0; }
        }

        public bool HasEndDate
        {
            get { return EndDate > 0; }
        }

        private static long Now
        {
            get { return ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime(); }
        }

        /// <summary>
        /// Moves the state forward by the server's clock and returns it.
        /// </summary>
        public virtual ELiveOpsEventState GetCurrentState()
        {
            long now = Now;
            if (_currentState == ELiveOpsEventState.Preview && HasStartDate && now >= StartDate)
            {
                _currentState = ELiveOpsEventState.Started;
            }

            if (_currentState == ELiveOpsEventState.Started && ClaimDate > 0 && now >= ClaimDate)
            {
                _currentState = ELiveOpsEventState.Claim;
            }

            if ((_currentState == ELiveOpsEventState.Started || _currentState == ELiveOpsEventState.Claim) && HasEndDate && now >= EndDate)
            {
                _currentState = ELiveOpsEventState.End;
            }

            return _currentState;
        }

        /// <summary>
        /// The server time at which the current state ends, or 0 when it has no end.
        /// </summary>
        public virtual long GetDateToChangeState()
        {
            switch (_currentState)
            {
                case ELiveOpsEventState.Preview:
                    return StartDate;
                case ELiveOpsEventState.Started:
                    return ClaimDate > 0 ? ClaimDate : EndDate;
                case ELiveOpsEventState.Claim:
                    return EndDate;
            }

            return 0;
        }

        public bool IsCountingDownToChangeState()
        {
            return GetDateToChangeState() > Now;
        }

        /// <summary>
        /// Events of higher priority come first, then those that start sooner.
        /// </summary>
        public int CompareTo(PlayerItemLiveOpsEvent other)
        {
            if (other == null)
            {
                return -1;
            }

            var mine = GetGameItem<GILiveOpsEvent>();
            var theirs = other.GetGameItem<GILiveOpsEvent>();
            int byPriority = (theirs != null ? theirs.Priority : 0).CompareTo(mine != null ? mine.Priority : 0);
            return byPriority != 0 ? byPriority : StartDate.CompareTo(other.StartDate);
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItemLiveOpsEvent;
            if (item == null)
            {
                return;
            }

            StartDate = item.StartDate;
            StartedDate = item.StartedDate;
            PreviewDelta = item.PreviewDelta;
            EndDate = item.EndDate;
            ClaimDate = item.ClaimDate;
            _originalState = item._originalState;
            _currentState = item._currentState;
        }
    }
}
