/*
 * Tutorial checks on the friend tutorial. Most cases read a per-player progress number from
 * PlayerPrefs under FriendTutorial_ plus the player ID, which defaults to 0 when unset, and
 * compare it with fixed values.
 */
namespace Circus.Tutorials
{
    class FriendCondition : TutorialCondition
    {
        internal enum ConditionType
        {
            VisitedFakeFriend,
            NotVisitedFakeFriend,
            VisitingFakeFriend,
            FriendTutorialFinished,
            FriendTutorialNotFinished,
            GotHint,
            NoYetGotHint,
            CanRedeemReward
        }

        [UnityEngine.SerializeField]
        internal ConditionType Condition;

        internal override bool CheckCondition()
        {
            switch (Condition)
            {
                case ConditionType.VisitingFakeFriend:
                        // Compares the visited friend ID with 0 instead of reading PlayerPrefs.
                        return GameManager.ActualVisitedFriendID == 0;
                case ConditionType.VisitedFakeFriend:
                    // Checks for exactly 3, so a stored 4 makes this false and makes
                    // NotVisitedFakeFriend true.
                    return UnityEngine.PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 0) == 3;
                case ConditionType.NotVisitedFakeFriend:
                    return UnityEngine.PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 0) != 3;
                case ConditionType.FriendTutorialFinished:
                    return UnityEngine.PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 0) == 4;
                case ConditionType.FriendTutorialNotFinished:
                    return UnityEngine.PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 0) != 4;
                case ConditionType.GotHint:
                    // Any stored value of 1 or more counts, so 3 and 4 also satisfy GotHint.
                    return UnityEngine.PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 0) >= 1;
                case ConditionType.NoYetGotHint:
                    return UnityEngine.PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 0) < 1;
                case ConditionType.CanRedeemReward:
                    // Compares the friend point balance, not the stored progress number.
                    return FriendRewardManager.FriendPoints >= 3;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
