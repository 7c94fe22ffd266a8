/*
 * Skill that hands its settings to the carrier's ShowMap ability: when processed, it copies map
 * distance, duration, cooldown, level and id onto that ability, and the ability does the work.
 */
using GameCore.Common.Game.Abilities;

namespace GameCore.Common.Game.Skills
{
    public class BestialFlair : BaseSkill
    {
        public float mapDistance;
        public float duration;
        public float cooldown;
        private ShowMap ability;

        public BestialFlair(SkillData data)
            : base(data)
        {
        }

        protected override void Process()
        {
            // The ability is fetched again on every Process call, so each call pushes the current
            // values.
            ability = carrier.GetAbility<ShowMap>(false);
            ability.mapDistance = mapDistance;
            ability.duration = duration;
            ability.cooldown = cooldown;
            ability.skillLevel = level;
            ability.skillId = id;
        }
    }
}
