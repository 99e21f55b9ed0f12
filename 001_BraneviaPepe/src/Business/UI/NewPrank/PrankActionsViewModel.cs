/*
 * Turns attacker skill messages into two bound lists of UISkillAndAttackerInfo, each entry paired
 * with the attacker. Prank skills are sorted by Order, and passive skills keep their message
 * order. Listeners are added in OnShow and removed in OnHide, so messages are handled only while
 * the view is shown, and hiding also clears ShowSkills. Show and hide messages toggle skill
 * visibility, and a nemesis selection message sets IsNemesisSelected.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    public  class PrankActionsViewModel: ViewModel
    {
        public PropertyBinding<bool> ShowSkills = new PropertyBinding<bool>();
        
        public PropertyBinding<bool> IsNemesisSelected = new PropertyBinding<bool>();
        public PropertyBinding<List<UISkillAndAttackerInfo>> PrankSkills = new PropertyBinding<List<UISkillAndAttackerInfo>>();
        public PropertyBinding<List<UISkillAndAttackerInfo>> PassiveSkills = new PropertyBinding<List<UISkillAndAttackerInfo>>();

        /// <summary>
        /// Both lists are created lazily on the first SetAttackerSkills message and reused
        /// afterwards, and the bindings hold these same instances.
        /// </summary>
        private List<UISkillAndAttackerInfo> _prankSkills;
        private List<UISkillAndAttackerInfo> _passiveSkills;
        
        public override void OnShow()
        {
            base.OnShow();

            MessageRouter.AddListener<SetAttackerSkills>(OnShowSkillsMessage);
            // These two registrations reach different OnShowSkillsMessage overloads, chosen by
            // message type. Only ShowAttackerSkills sets ShowSkills, while SetAttackerSkills
            // rebuilds the lists.
            MessageRouter.AddListener<ShowAttackerSkills>(OnShowSkillsMessage);
            MessageRouter.AddListener<HideAttackerSkills>(OnHideSkillsMessage);
            MessageRouter.AddListener<NemesisCharacterSelected>(OnNemesisCharacterSelected);
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<SetAttackerSkills>(OnShowSkillsMessage);
            MessageRouter.RemoveListener<ShowAttackerSkills>(OnShowSkillsMessage);
            MessageRouter.RemoveListener<HideAttackerSkills>(OnHideSkillsMessage);
            MessageRouter.RemoveListener<NemesisCharacterSelected>(OnNemesisCharacterSelected);
            
            ShowSkills.Value = false;

            base.OnHide();
        }

        private void OnShowSkillsMessage(ShowAttackerSkills obj)
        {
            ShowSkills.Value = true;
        }

        private void OnHideSkillsMessage(HideAttackerSkills msg)
        {
            ShowSkills.Value = false;
        }

        private void OnNemesisCharacterSelected(NemesisCharacterSelected msg)
        {
            // Any non-null identifier counts as selected, and a null one clears the flag.
            IsNemesisSelected.Value = !(msg.NemesisCharacterIdentifier == null);
        }
        
        public void OnShowSkillsMessage(SetAttackerSkills msg)
        {
            if (_prankSkills == null)
            {
                _prankSkills = new List<UISkillAndAttackerInfo>();
            }
            
            if (_passiveSkills == null)
            {
                _passiveSkills = new List<UISkillAndAttackerInfo>();
            }

            // Each message replaces the previous contents rather than appending, so after each
            // call the lists hold only the latest message's skills.
            _prankSkills.Clear();
            foreach (var skill in msg.PrankSkills.OrderBy(i => i.Order))
            {
                _prankSkills.Add(new UISkillAndAttackerInfo()
                {
                    Skill = skill,
                    Character = msg.Attacker
                });
            }
            
            _passiveSkills.Clear();
            foreach (var skill in msg.PassiveSkills)
            {
                _passiveSkills.Add(new UISkillAndAttackerInfo()
                {
                    Skill = skill,
                    Character = msg.Attacker
                });
            }
            
            // The same list objects are assigned every time, so anything holding an earlier value
            // sees the refilled contents.
            PrankSkills.Value = _prankSkills;
            PassiveSkills.Value = _passiveSkills;
        }

    }
}
