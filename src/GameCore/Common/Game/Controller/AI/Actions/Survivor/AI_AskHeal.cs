/*
 * An idle action that holds while the player is Wounded and stands more than 10 from the maniac
 * spawn position. It also needs another survivor in sight who is Normal or Wounded and not
 * self-healing.
 */
using GameCore.Common.Game.Controller.AI.Actions.Common;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Common.Game.Controller.AI.Actions.Survivor {
/// <summary>
/// Просьба помощи у других выживших
/// </summary>
public class AI_AskHeal : AI_Idle {
    /// <summary>
    /// Overrides AI_Idle's constant finished, so the action lasts exactly as long as Check holds.
    /// </summary>
    public override bool finished => !Check();

    public override bool Check() {
        return base.Check() && CheckState() && CheckPosition() && HasTarget();
    }

    protected bool CheckState() {
        return player.CheckState(PlayerState.Wounded);
    }

    protected bool CheckPosition() {
        return GameLogic.maniacSpawn.position.Distance(player.GetPosition()) > 10f;
    }

    protected bool HasTarget() {
        return GameLogic.survivors.FirstMatch(CheckTarget) != null;
    }

    protected bool CheckTarget(IMapObject target) {
        var other = (PlayerObject)target;

        // A null target casts to null, so this check also rejects a missing target.
        if (other == null || other.timerHealSelf > 0) return false;

        return player != target && IsSeen(target) && other.CheckState(PlayerState.Normal, PlayerState.Wounded);
    }
}
}
