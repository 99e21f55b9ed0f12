/*
 * Positions a popup target and a top-bar target relative to their origins using the
 * ActionFeedbackInfo passed to SetData, and copies its Reverse flag into a binding.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Mission;
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Pepe.Business.UI.CharacterMission;

public class ActionFeedbackViewModel : ViewModel {
    [SerializeField]
    [UsedImplicitly]
    public Transform PopupOrigin;

    [SerializeField]
    [UsedImplicitly]
    public Transform PopupTarget;

    [SerializeField]
    [UsedImplicitly]
    public Transform TopBarOrigin;

    [SerializeField]
    [UsedImplicitly]
    public Transform TopBarTarget;

    public PropertyBinding<bool> Reverse;
    
    private ActionFeedbackInfo _info;
    
    public override void SetData(object data) {
        base.SetData(data);
        _info = data as ActionFeedbackInfo;
        UpdateInfo(_info);
    }

    private void UpdateInfo(ActionFeedbackInfo info) {
        // The popup offset is twice the delta, and z is kept: origin (10, 5) with delta (1, 2)
        // gives (12, 9).
        PopupTarget.position = new Vector3(PopupOrigin.position.x + (info.PositionDelta.x * 2f), PopupOrigin.position.y + (info.PositionDelta.y * 2f), PopupOrigin.position.z);
        // When Reverse is set, y is TopBarYPosition outright instead of an offset.
        TopBarTarget.position = new Vector3(TopBarOrigin.position.x + (info.PositionDelta.x), info.Reverse ? info.TopBarYPosition : TopBarOrigin.position.y + info.PositionDelta.y, TopBarOrigin.position.z);
        Reverse.Value = info.Reverse;
    }
}
