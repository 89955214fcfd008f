/*
 * Declares what a strategy exposes: action showers, condition showers, type-enum value names.
 */
using System.Collections.Generic;

public interface IStrategy {
    List<ActionShower> getActionShowers();

    List<ConditionShower> getConditionShowers();

    string[] GetStrategyTypeEnumValues();
}
