/*
 * Effect that stores every parameter under a ".delay" suffix, so a parameter named "name" is read
 * back as "name.delay".
 */
namespace GameCore.Common.Game.Effects
{
    public class DelayEffect : BaseEffect
    {
        public DelayEffect(Cell<float> value, params string[] parameters) : base(value, parameters)
        {
        }

        public DelayEffect(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
        {
        }

        protected override void AddParameter(string parameter, Cell<float> value)
        {
            base.AddParameter(parameter + ".delay", value);
        }
    }
}
