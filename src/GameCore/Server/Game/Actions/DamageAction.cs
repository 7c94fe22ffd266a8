/*
 * Coroutine that moves a hit player one step along the chain Normal, then Adrenaline or Wounded,
 * then Stunned, then Hanged, handing out rewards and statistics on the way. Each case reads the
 * target's current state and sets the next one through ActionManager.Do. A wounded or adrenaline
 * target drops every held item when stunned. A stunned target is hung at a random gallows spawn
 * point.
 */
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Common;
using UnityEngine;
using GameCore.Common.Game.Items;

namespace GameCore.Server.Game.Actions
{
	public static class DamageAction
	{
		public static IEnumerator Process(PlayerObject player, PlayerObject target, bool powered)
		{
			switch (target.state.state.value)
			{
                case PlayerState.Normal:
                    target.ResetCalculationHeal();
                    target.ResetCalculationFree();
                    GameCore.Data.RewardsController.maniakHitCount++;
                    player.expStream.Send(RewardsController.expForManiakHit, false);
                    // A powered hit skips Adrenaline: the target becomes Wounded and Process runs
                    // again unpowered, which takes the Wounded case, so one powered hit on a
                    // Normal target leaves it Stunned.
                    if (powered)
                    {
                        ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Wounded);
                        yield return Process(player, target, false);
                    }
                    else
                    {
                        ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Adrenaline);
                        if (target.isOurPlayerObject)
                            global::Net.StatisticRequest.Send(global::Net.StatRequestType.RushMan);
                        // After durationMultilpier seconds the target drops to Wounded, but only
                        // if nothing has moved it out of Adrenaline in the meantime.
                        yield return new WaitForSeconds(target.durationMultilpier);
                        if (target.state.state.value == PlayerState.Adrenaline)
                            ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Wounded);
                    }
                    break;

                case PlayerState.Adrenaline:
                case PlayerState.Wounded:
                    target.ResetCalculationFree();
                    // deathProgress is set from the count before the increment: the first stun
                    // gives 0, the second 1/3, the third 2/3.
                    target.deathProgress.value = target.deathCount / 3f;
                    target.deathCount++;
                    ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Stunned);
                    target.ResetCalculationHeal();
                    target.slots.ForEach(slot => {
							if (slot.value == null) return;

							GameLogic.DropItem(slot.value, target.GetPosition());
							slot.value = null;
						});
					break;

                case PlayerState.Stunned:
                    target.teleportProgressStream.Send(false);
                    ActionManager.Do(target, ActionManager.PlayerAction.SetState, PlayerState.Hanged);
                    SpawnPoint sp = GameLogic.GetRandomSpawnPoint(SpawnType.Gallows, true);
                    ActionManager.Do(target, ActionManager.PlayerAction.Hang, sp);
                    if (target.isOurPlayerObject)
                        global::Net.StatisticRequest.Send(global::Net.StatRequestType.HitMan);
                    GameCore.Data.RewardsController.maniakCatchCount++;
                    player.expStream.Send(RewardsController.expForManiakCatch, false);
                    break;
			}
		}
	}
}
