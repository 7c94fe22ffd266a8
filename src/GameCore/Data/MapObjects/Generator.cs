using System.Collections.Generic;
using System.Linq;
using GameCore.Tools;
using GameCore.UI.Rewards;
using UnityEngine;

namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// Generator that survivors repair and the maniac breaks. repairProgress and destroyProgress
    /// run from 0 to 1; repaired follows repairProgress reaching 1. The repair credit is split
    /// among the repairers like healing (PlayerObject.HealByCharacter).
    /// </summary>
    public class Generator : MapObject
    {
        /// <summary>
        /// Strikes of damage 1 that undo a full repair.
        /// </summary>
        private const float hits = 3f;
        /// <summary>
        /// Seconds during which an exploded generator can't be repaired.
        /// </summary>
        private const float explodeBlockTime = 5f;

        public Cell<bool> repaired = new Cell<bool>();
        public FloatCell repairProgress = new FloatCell();
        public FloatCell destroyProgress = new FloatCell();
        public EmptyStream explodeStream = new EmptyStream();
        public Stream<PlayerObject> hitStream = new Stream<PlayerObject>();
        public float repairBlocked;

        private Dictionary<PlayerObject, float> dictionaryOfRepairing = new Dictionary<PlayerObject, float>();

        public void Init()
        {
            repairProgress.ListenUpdates(val =>
            {
                repaired.value = val >= 1f;
            });
        }

        public override float GetState()
        {
            return repairProgress.value;
        }

        public void RepairByCharacter(PlayerObject player, float value, float visualDelta = 0f)
        {
            value *= player.GetModifier("repair.exp", 1f);
            if (repairProgress.value < 1f)
            {
                PlayerRewardFinishing.UpdateState(player, this);
                PlayerObject.UpdateValueWithRewardCalculation(RewardsController.dictionaryRewardRepairingComplete, RewardsController.dictionaryRewardRepairingHelped, dictionaryOfRepairing, repairProgress, value, player);
                if (repairProgress.value >= 1f)
                {
                    FinishRepairing();
                }
            }
            player.SpeedUp(this, visualDelta);
        }

        /// <summary>
        /// A speed-up may fail: with the given probability the generator explodes and loses 0.1.
        /// </summary>
        public void SpeedUpCheck(PlayerObject player, float probability)
        {
            if (GameCore.Server.Game.GameLogic.random.RollWithChance(probability))
            {
                Explode();
                RepairByCharacter(player, -0.1f);
            }
        }

        /// <summary>
        /// A maniac's hit; the multiplier is the hitter's "generator.hits" modifier.
        /// </summary>
        public void Hit(PlayerObject player, float damage, float multiplier)
        {
            PlayerObject.UpdateValueWithRewardCalculation(RewardsController.dictionaryRewardRepairingComplete, RewardsController.dictionaryRewardRepairingHelped, dictionaryOfRepairing, repairProgress, -damage * multiplier / hits, player);
            hitStream.Send(player);
        }

        /// <summary>
        /// A hit on a repaired generator; totalHits such hits of damage 1 destroy it.
        /// </summary>
        public void HitDestroy(PlayerObject player, float damage, float totalHits)
        {
            destroyProgress.value = Mathf.Min(1f, destroyProgress.value + damage / totalHits);
            hitStream.Send(player);
        }

        public void Explode()
        {
            repairBlocked = explodeBlockTime;
            explodeStream.Send();
        }

        public void ResetRepairingState()
        {
            repairProgress.value = 0f;
            destroyProgress.value = 0f;
            dictionaryOfRepairing.Clear();
        }

        public void GeneratorUpdate(float timeStep)
        {
            if (repairBlocked > 0f)
            {
                repairBlocked -= timeStep;
            }
        }

        private void FinishRepairing()
        {
            var our = PlayerObject.ourPlayerObject;
            var reward = PlayerRewardFinishing.GetRewardValue(RewardsController.expForRepair, this);
            if (our != null && PlayerRewardFinishing.CheckState(our, this))
            {
                RewardsController.survivalGeneratorsRepaired++;
                RewardsController.survivalExpGained += reward;
                our.expStream.Send(reward, true);
            }
        }

        /// <summary>
        /// Keeps count of the points, spread over the map: a random first one, then each time the
        /// point farthest from those already kept. The others are marked hidden.
        /// </summary>
        public static List<SpawnPoint> InitObjectsSpreaded(List<SpawnPoint> targets, int count)
        {
            if (count <= 0 || targets.Count <= count)
            {
                return targets;
            }

            var result = new List<SpawnPoint> { targets.Random() };
            while (result.Count < count)
            {
                result.Add(targets.Where(sp => !result.Contains(sp))
                    .OrderByDescending(sp => result.Min(kept => kept.position.Distance(sp.position)))
                    .First());
            }
            targets.Except(result).ToList().ForEach(sp => sp.hidden = true);
            return result;
        }
    }
}
