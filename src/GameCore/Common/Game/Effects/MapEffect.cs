/*
 * Effect that supplies its delta as the cameraDistance parameter.
 */
namespace GameCore.Common.Game.Effects
{
    public class MapEffect : BaseEffect
    {
        public MapEffect(float delta) : base(new Cell<float>(delta), "cameraDistance")
        {
        }
    }
}
