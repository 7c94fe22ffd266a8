/*
 * Creates skill instances through reflection on the data's effectname, and gives every skill a
 * common Activate entry point that stores the carrier before calling the subclass's Process.
 */
using GameCore.Tools;
using GameCore.Data;
using GameCore.Common.Game.Effects;

namespace GameCore.Common.Game.Skills
{
    public static class SkillFactory
    {
        public static BaseSkill CreateSkill(SkillData data, int level)
        {
            // Instantiates GameCore.Common.Game.Skills.<effectname> with the data and the
            // parameter line for this 1-based level; level 0 or a level beyond the array throws
            // IndexOutOfRangeException.
            var skill = ReflectionUtil.Instantiate<BaseSkill>("GameCore.Common.Game.Skills." + data.effectname, data, data.parameters[level-1]);
            skill.level = level;
            skill.id = data.id;
            return skill;
        }
    }

    public class BaseSkill
    {
        public int level;
        public int id;
        public SkillData skill;
        public PlayerObject carrier;

        public BaseSkill(SkillData data)
        {
            skill = data;
        }

        public void Activate( PlayerObject carrier )
        {
            this.carrier = carrier;
            Process();
        }

        protected virtual void Process()
        {
        }
    }

}
