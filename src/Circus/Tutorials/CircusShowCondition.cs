/*
 * Tutorial condition whose CheckCondition returns true for every Condition and Number setting.
 */
namespace Circus.Tutorials
{
    class CircusShowCondition : TutorialCondition
    {
        internal enum ConditionType
        {
            ShowUnlocked,
            ShowReadyToUnlock,
            ShowLocked,
        }

        [UnityEngine.SerializeField]
        internal ConditionType Condition;

        [UnityEngine.SerializeField]
        internal int Number;

        internal override bool CheckCondition()
        {
            return (true);
        }
    }
}
