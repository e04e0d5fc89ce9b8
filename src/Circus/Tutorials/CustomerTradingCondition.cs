/*
 * Tutorial checks on trading state. Customers are matched by Money equal to Value, trucks are
 * matched by Money and TransitDuration, and two cases compare the profile's QuestAmount with
 * Value.
 */
namespace Circus.Tutorials
{
    class CustomerTradingCondition : TutorialCondition
    {
        public enum ConditionType
        {
            DontServedCustomerYet,
            AlreadyServedCustomer,
            ServingCustomer,
            MoneyCollectable,
            NumberServedCustomerMore,
            NumberServedCustomerLess
        }

        public ConditionType Condition;

        public int Value;

        internal override bool CheckCondition()
        {
            switch (Condition)
            {
                case ConditionType.AlreadyServedCustomer:
                    // True when no customer has Money equal to Value.
                    return !TradingManager.Customers.Exists(t => t.Money == Value);
                case ConditionType.ServingCustomer:
                    // A truck with TransitDuration above 0 counts as serving; one at or below 0
                    // that still holds Money counts as collectable.
                    return TradingManager.Trucks.Exists(t => t.TransitDuration > 0f);
                case ConditionType.MoneyCollectable:
                    return TradingManager.Trucks.Exists(t => t.Money > 0 && t.TransitDuration <= 0f);
                case ConditionType.DontServedCustomerYet:
                    {
                        var customer = TradingManager.Customers.Find(t => t.Money == Value);

                        if (customer == null)
                        {
                            return false;
                        }

                        // Reads Trucks[0], so at least one truck must exist whenever a customer
                        // matches; a match that shares that truck's ID gives false.
                        if (customer.ID == TradingManager.Trucks[0].ID)
                        {
                            return false;
                        }

                        return true;
                    }
                case ConditionType.NumberServedCustomerMore:
                    return StatsManager.ProfileStats.QuestAmount > Value;
                case ConditionType.NumberServedCustomerLess:
                    return StatsManager.ProfileStats.QuestAmount < Value;
                default:
                    // An enum value with no case throws instead of returning a default.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
