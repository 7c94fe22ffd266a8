/*
 * Effect that drops every parameter, so GetValue always returns 0 for it; it works only through
 * its type and its timing.
 */
namespace GameCore.Common.Game.Effects
{
    public class PoisonKnifeEffect : BaseEffect
    {
        public PoisonKnifeEffect(Cell<float> value, params string[] parameters) : base(value, parameters)
        {
        }

        public PoisonKnifeEffect(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
        {
        }

        protected override void AddParameter(string parameter, Cell<float> value)
        {
        }
    }
}
