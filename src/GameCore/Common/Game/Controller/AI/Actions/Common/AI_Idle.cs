/*
 * An action with no behaviour that reports itself finished whenever asked.
 */
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Common {
/// <summary>
/// Бездействие
/// </summary>
public class AI_Idle : AIBaseAction {
    public override bool finished => true;
}
}
