/*
 * Effect that stores every parameter under a ".chance" suffix, so a parameter named "name" is read
 * back as "name.chance".
 */
namespace GameCore.Common.Game.Effects
{
    public class ChanceEffect : BaseEffect
    {
        public ChanceEffect(Cell<float> value, string parameter) : base(value, parameter)
        {
        }

        public ChanceEffect(float value, string parameter) : base(new Cell<float>(value), parameter)
        {
        }

        protected override void AddParameter(string parameter, Cell<float> value)
        {
            base.AddParameter(parameter + ".chance", value);
        }
    }
}
