/*
 * Speed effect keyed on the adrenaline parameter, which the speed suffix turns into
 * "adrenaline.speed".
 */
namespace GameCore.Common.Game.Effects
{
    public class BrokenLegsEffect : SpeedModifyEffect
    {
        public BrokenLegsEffect(Cell<float> delta) : base(delta, "adrenaline")
        {
        }

        public BrokenLegsEffect(float delta) : base(new Cell<float>(delta), "adrenaline")
        {
        }
    }
}
