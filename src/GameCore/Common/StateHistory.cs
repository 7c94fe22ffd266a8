/*
 * Static navigation history of game states with no duplicate entries. Entering MainMenu clears it,
 * and revisiting a state cuts the history back to that state. GetLastState either returns the
 * previous state or searches backwards for given states.
 */
using System.Collections.Generic;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Common
{
    public class StateHistory : MonoBehaviour
    {
        static List<StateMachine.GameState> state_history = new List<StateMachine.GameState>();

        public static void UpdateState(StateMachine.GameState state)
        {
            if (state == StateMachine.GameState.MainMenu)
            {
                state_history.Clear();
            }
            else
            {
                // Given [MainMenu, A, B, C], UpdateState(B) removes B and C and then re-adds B,
                // giving [MainMenu, A, B].
                for (int i = 0; i < state_history.Count; i++)
                {
                    if (state_history[i] == state)
                    {
                        state_history.RemoveRange(i, state_history.Count - i);
                        break;
                    }
                }
            }
            state_history.Add(state);
        }

        public static StateMachine.GameState GetLastState(params StateMachine.GameState[] states)
        {
            if (states.Length == 0)
            {
                // With no arguments this returns the entry before the current one, and it throws
                // when there are fewer than two entries.
                return state_history[state_history.Count - 2];
            }

            // Searches from the newest entry backwards and returns the first one that matches any
            // argument. If none matches, it falls back to MainMenu.
            for (int i = state_history.Count - 1; i >= 0; i--)
            {
                for (int k = 0; k < states.Length; k++)
                {
                    if (state_history[i] == states[k])
                    {
                        return state_history[i];
                    }
                }
            }
            return StateMachine.GameState.MainMenu;
        }
    }
}
