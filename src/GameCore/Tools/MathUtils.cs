using UnityEngine;

namespace GameCore.Tools {
    /// <summary>
    /// Maps a value linearly from [min, max] to [minResult, maxResult], clamping values outside the
    /// input range to the ends; the three-argument form maps to 0 through 1.
    /// </summary>
    public class MathUtils : MonoBehaviour {
        public static float FloatLerp(float val, float min, float max) {
            return FloatLerp(val, min, max, 0f, 1f);
        }

        public static float FloatLerp(float val, float min, float max, float minResult, float maxResult) {
            float res = 0f;

            if (val > max) {
                res = maxResult;
            }

            else if(val < min) {
                res = minResult;
            }
            else {
                // E.g. val 5 in 0 to 10 mapped to 100 to 200 gives 100 + 5 / 10 * 100 = 150.
                res = minResult + (val - min) / (max - min) * (maxResult - minResult);
            }

            return res;
        }
    }
}
