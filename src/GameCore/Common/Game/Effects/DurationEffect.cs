/*
 * Effect that stores every parameter under a ".duration" suffix, so a parameter named "name" is
 * read back as "name.duration".
 */
namespace GameCore.Common.Game.Effects
{
    public class DurationEffect : BaseEffect
    {
        public DurationEffect(Cell<float> value, params string[] parameters) : base(value, parameters)
        {
        }

        public DurationEffect(float value, params string[] parameters) : base(new Cell<float>(value), parameters)
        {
        }

        protected override void AddParameter(string parameter, Cell<float> value)
        {
            base.AddParameter(parameter + ".duration", value);
        }
    }
}
