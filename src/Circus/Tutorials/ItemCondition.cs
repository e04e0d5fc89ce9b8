/*
 * Tutorial check that the item with ID ItemId exists and that its Amount is at least Value; a
 * missing item or an unmatched case gives false.
 */
namespace Circus.Tutorials
{
    class ItemCondition : TutorialCondition
    {
        public enum ConditionType
        {
            HasItem
        }

        public ConditionType Condition;

        public int ItemId;

        public int Value;

        internal override bool CheckCondition()
        {
            var item = ProductionManager.Items.Find(i => i.ID == ItemId);

            if (item == null)
            {
                return false;
            }

            switch (Condition)
            {
                case ConditionType.HasItem:
                    // With Value 5, an Amount of 5 already passes.
                    return item.Amount >= Value;
            }

            return false;
        }
    }
}
