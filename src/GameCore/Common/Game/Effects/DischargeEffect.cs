/*
 * Effect that stores every parameter under a ".discharge" suffix, so a parameter named "name" is
 * read back as "name.discharge".
 */
namespace GameCore.Common.Game.Effects
{
    public class DischargeEffect : BaseEffect
    {
        public DischargeEffect(Cell<float> value, params string[] parameters) : base(value, parameters)
        {
        }

        public DischargeEffect(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
        {
        }

        protected override void AddParameter(string parameter, Cell<float> value)
        {
            base.AddParameter(parameter + ".discharge", value);
        }
    }
}
