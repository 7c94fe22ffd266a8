/*
 * Effect that stores every parameter under a ".speed" suffix, so a parameter named "name" is read
 * back as "name.speed".
 */
namespace GameCore.Common.Game.Effects
{
    public class SpeedModifyEffect : BaseEffect
    {
        public SpeedModifyEffect(Cell<float> value, params string[] parameters) : base(value, parameters)
        {
        }

        public SpeedModifyEffect(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
        {
        }

        protected override void AddParameter(string parameter, Cell<float> value)
        {
            base.AddParameter(parameter + ".speed", value);
        }
    }
}
