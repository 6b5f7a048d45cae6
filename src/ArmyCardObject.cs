/*
 * An ArmyStrategyObject that also holds a second view, which StrategyManager sets to the same
 * card.
 */
using UnityEngine;

public class ArmyCardObject : ArmyStrategyObject {
    public ArmyStrategyObject armyStrategyObject;
}
