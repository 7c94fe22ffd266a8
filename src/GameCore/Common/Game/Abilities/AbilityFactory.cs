/*
 * Builds ability objects from AbilityData by class name and attaches them to, or detaches them
 * from, a player.
 */
#region using

using GameCore.Data;
using System.Xml.Serialization;
using GameCore.Tools;
using GameCore.UI;
using GameCore.UI.Common;
using UnityEngine;

#endregion

namespace GameCore.Common.Game.Abilities
{
    public class AbilityData
    {
        public string id;
        public string title;
        public bool  auto;
        public string parameters;
    }

    public static class AbilityProcessor
    {
        public static void AddAbility(PlayerObject carrier, BaseAbility ability)
        {
            // Adding only calls Activate with the carrier; any setup lives in the ability.
            ability.Activate (carrier);
        }

        public static void RemoveAbility(PlayerObject carrier, BaseAbility ability)
        {
            ability.Dispose();
        }
    }

    public static class AbilityFactory
    {
        public static BaseAbility CreateAbility(AbilityData data)
        {
            // The id must name a class in the GameCore.Common.Game.Abilities namespace;
            // ReflectionUtil gets the data and its parameters string as arguments.
            return ReflectionUtil.Instantiate<BaseAbility>("GameCore.Common.Game.Abilities." + data.id, data, data.parameters);
        }
    }
}
