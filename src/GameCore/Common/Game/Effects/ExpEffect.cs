/*
 * Effect that stores every parameter under an ".exp" suffix, so a parameter named "name" is read
 * back as "name.exp".
 */
namespace GameCore.Common.Game.Effects
{
    public class ExpEffect : BaseEffect
    {
        public ExpEffect(Cell<float> value, params string[] parameters) : base(value, parameters)
        {
        }

        public ExpEffect(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
        {
        }

        protected override void AddParameter(string parameter, Cell<float> value)
        {
            base.AddParameter(parameter + ".exp", value);
        }
    }
}
