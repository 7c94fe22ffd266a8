/*
 * Effect that stores its parameter under a ".hits" suffix, so a parameter named "name" is read
 * back as "name.hits".
 */
namespace GameCore.Common.Game.Effects
{
    public class HitsEffect : BaseEffect
    {
        public HitsEffect(Cell<float> value, string parameter) : base(value, parameter)
        {
        }

        public HitsEffect(float value, string parameter) : base(new Cell<float>(value), parameter)
        {
        }

        protected override void AddParameter(string parameter, Cell<float> value)
        {
            base.AddParameter(parameter + ".hits", value);
        }
    }
}
