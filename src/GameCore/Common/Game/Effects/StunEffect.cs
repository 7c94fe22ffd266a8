/*
 * Marker effect with no parameters, recognized by its type.
 */
namespace GameCore.Common.Game.Effects
{
    public class StunEffect : BaseEffect
    {
        public StunEffect()
        {
        }
    }
}
