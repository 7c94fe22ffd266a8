/*
 * Applies HealSelf when the player is Wounded, passes the visibility check on itself and holds a
 * FirstAid. Check also requires the player to be more than 10 from the maniac spawn. Each ability
 * attempt first applies the FirstAid.
 */
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Server.Game;

namespace GameCore.Common.Game.Controller.AI.Actions.Survivor {
/// <summary>
/// Лечит себя
/// </summary>
public class AI_HealSelfPlayer : AI_AbilityPath {
    protected override BaseAbility GetAbility(IMapObject target) {
        UseItem<FirstAid>();

        return NextAbility<HealSelf>(target);
    }

    public override bool Check() {
        return CheckPosition() && base.Check();
    }

    protected override IMapObject GetTarget() {
        // The player is the only candidate. The spawn-distance rule lives in Check, so finished
        // does not recheck it.
        return CheckTarget(player) ? player : null;
    }

    protected override bool CheckTarget(IMapObject target) {
        var other = (PlayerObject)target;

        return base.CheckTarget(target) && other.CheckState(PlayerState.Wounded) && HasItem<FirstAid>();
    }

    protected bool CheckPosition() {
        return GameLogic.maniacSpawn.position.Distance(controller.character.playerObject.GetPosition()) > 10f;
    }
}
}
