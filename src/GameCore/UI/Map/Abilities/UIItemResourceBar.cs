/*
 * Shows a resource amount as the fill of one sprite, set from UIItemButton.
 */
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities.Items;
using GameCore.Common.Game.Generators;
using GameCore.Data;
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public class UIItemResourceBar : MonoBehaviour
    {
        public UI2DSprite fill, back;

        public void SetProgress(float value)
        {
            // The value is used directly as the fill fraction, with no clamping here.
            fill.fillAmount = value;
        }
    }
}
