/*
 * Skill that hands its settings to the carrier's Chainsaw ability: when processed, it copies
 * duration, speed, cooldown, level and id onto that ability, which does the actual work.
 */
using GameCore.Common.Game.Abilities;

namespace GameCore.Common.Game.Skills
{
    public class Madness : BaseSkill
    {
        public float duration;
        public float speed;
        public float cooldown;
        private Chainsaw ability;

        public Madness(SkillData data)
            : base(data)
        {
        }

        protected override void Process()
        {
            ability = carrier.GetAbility<Chainsaw>(false);
            ability.duration = duration;
            ability.speed = speed;
            ability.cooldown = cooldown;
            ability.skillLevel = level;
            ability.skillId = id;
        }
    }
}
