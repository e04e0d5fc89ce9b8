/*
 * Completes a tutorial step once a card is turned in the friend rewards popup, animating the cards
 * until then.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Circus.Tutorials
{
    class SelectCardStep : ConditionStep
    {
        [SerializeField] internal UITweener CallToActionAnimation;

        [SerializeField] private GUIFriendRewards _friendRewardsPopup;

        [HideInInspector]
        internal List<Component> ComponentsToRemove = new List<Component>();


        /// <summary>
        /// Removing before adding keeps the handler subscribed once. If a turned card is found the
        /// step completes at once; cards before it have already got the tween and later cards are
        /// skipped.
        /// </summary>
        internal override void StartStep()
        {
            base.StartStep();

            _friendRewardsPopup.OnSelectCard -= OnSelectCard;
            _friendRewardsPopup.OnSelectCard += OnSelectCard;

            foreach (var cardElement in _friendRewardsPopup.CardElements)
            {
                if (cardElement.IsTurned)
                {
                    _friendRewardsPopup.OnSelectCard -= OnSelectCard;

                    TutorialManager.ClickedOnStepTarget();
                    return;
                }
                else
                {
                    AttachAnimation(cardElement.gameObject);
                }
            }
        }


        /// <summary>
        /// Unsubscribes first so one subscription reports the step only once.
        /// </summary>
        void OnSelectCard(GUIFriendRewards.FriendRewardPossibilities frp)
        {
            _friendRewardsPopup.OnSelectCard -= OnSelectCard;
            TutorialManager.ClickedOnStepTarget();
        }


        /// <summary>
        /// Copies the current tween onto the card and keeps the copy as the template, so each card
        /// copies from the previous card's tween; EndStep destroys every copy.
        /// </summary>
        protected void AttachAnimation(GameObject element)
        {
            if (CallToActionAnimation == null)
            {
                return;
            }

            var componentToRemove = CallToActionAnimation.CopyComponent<UITweener>(element);

            ComponentsToRemove.Add(componentToRemove);
            CallToActionAnimation = componentToRemove;
        }


        internal override void EndStep()
        {
            base.EndStep();

            for (int i = ComponentsToRemove.Count - 1; i >= 0; i--)
            {
                Destroy(ComponentsToRemove[i]);
                ComponentsToRemove.RemoveAt(i);
            }
        }


        /// <summary>
        /// Depends only on FriendRewardManager.AlreadyTurnedCards, not on this popup's cards.
        /// </summary>
        internal override bool CheckCondition()
        {
            return FriendRewardManager.AlreadyTurnedCards;
        }
    }
}
