/*
 * Runs a computer-controlled character. AIActionFactory instantiates action classes from names,
 * and FixedUpdate calls Init once the level is ready; Init builds memory, subscribes to
 * notifications and steps, and creates one action per entry of the AI level, using this role's
 * priority. Each FixedUpdate handles stun, idle timeout and expired notes, processes the current
 * action, refreshes memory every 0.15 s, and periodically re-picks through CheckAction before base
 * movement runs. A candidate must be more breakable than the current action, and it replaces it
 * only when its randomized priority beats the current base priority.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore.Common.Game.Controller.AI.Actions;
using GameCore.Common.Game.Controller.AI.Tools;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using static GameCore.Data.CharactersStorage;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI
{
    public static class AIActionFactory
    {
        public static AIBaseAction CreateAction(AIAction action)
        {
            // The type name is built in the Actions namespace by concatenation, e.g. Class "Move"
            // plus Target "Exit" gives ...Actions.MoveExit; Init handles a null result.
            return ReflectionUtil.Instantiate<AIBaseAction>("GameCore.Common.Game.Controller.AI.Actions."+action.Class+ action.Target);
        }
    }


    public class AIController : MoveController
    {
        public AIMemory memory;

        private List<AIBaseAction> availableActions = new List<AIBaseAction>();
        public AIBaseAction currentAction;
        private List<AIBaseAction> filteredActions = new List<AIBaseAction>();

        public List<MinimapNotification> notifications = new List<MinimapNotification>();
        public List<Step> steps = new List<Step>();

        // Ожидание до начала исполнения действия
        public float reactionTimeMin;
        public float reactionTimeMax;
        private float reaction;

        private bool inited = false;

        /// <summary>
        /// Every level action must have a priority for this aiRole, because the roles dictionary is
        /// indexed directly.
        /// </summary>
        public void Init()
        {
            inited = true;
	        memory = new AIMemory(this.character.playerObject, this.character.playerObject.data.visionDistance);
            memory.Analyze();
            reactionTimeMin = 0.3f;
            reactionTimeMax = 1;

            character.playerObject.notifications.addStream.Listen(notification =>
            {
                notifications.Add(notification);
                memory.UpdateInfo(notification.target);
            });
        
            character.playerObject.stepStream.Listen(step =>
            {
                steps.Add(step);
                memory.UpdateInfo(step.player);
            });

            this.aiLevel = CharactersStorage.GetAILevel(this.character.state.role, this.character.state.aiLevel);
            // The "G" format yields the enum member's name, which is the key into each action's
            // roles.
            this.aiRole = this.character.state.aiRole.ToString("G");
            var acs = this.aiLevel.actions.Values.ToList();
            acs.ForEach(act =>
            {
                AIAction aiAction = CharactersStorage.GetAIAction(act.Action);
                AIBaseAction action = AIActionFactory.CreateAction(aiAction);
                // A name with no matching class logs an error and skips only that action.
                if(action == null)
                {
                    UnityEngine.Debug.LogError("No action with class name "+act.Action);
                    return;
                }
                action.Init(this);
                action.priority = act.roles[this.aiRole];
                action.priorityDispersion = act.Modificator;
                action.breakability = act.Breakability;
                action.Action = aiAction.Action;
                action.Target = aiAction.Target;
                // An empty State means Normal; otherwise it is parsed by name, and an unknown name
                // throws.
                action.State = string.IsNullOrEmpty(aiAction.State) ? PlayerState.Normal : (PlayerState)System.Enum.Parse(typeof(PlayerState), aiAction.State);
                this.availableActions.Add(action);
            });
        }

        private static float actionCheckDelay = 0.5f;
        private float actionCheckTime;

        private static float updateDelay = 0.15f;
        private float updateTime;

        private AILevel aiLevel;
        private string aiRole;

        private float idleTime;

        /// <summary>
        /// No-op without an action; otherwise stops movement, cancels the action and resets
        /// reaction.
        /// </summary>
        private void DestroyAction()
        {
            if(currentAction == null) return;
            Stop();
            currentAction.Cancel();
            currentAction = null;
            reaction = 0;
        }

	    override protected void FixedUpdate()
        {
            if (character.playerObject.timeBeforeStartGame > 0)
                return;

            if (!inited)
            {
                if (Level.instance.inited)
                    Init();
                return;
            }

            if (character.playerObject.CheckState(PlayerState.Escaped))
            {
                return;
            }

            if(character.playerObject.stunned.value) 
            {
                DestroyAction();
                return;
            }

            // Standing still for over 2 s with an action while not busy drops the action.
            if (!character.playerObject.moved.value)
            {
                if(currentAction != null && !character.playerObject.isBusy)
                {
                    idleTime += UnityEngine.Time.deltaTime;
                    if (idleTime > 2)
                    {
                        DestroyAction();
                        idleTime = 0;
                        return;
                    }
                }
            }
            else
            {
                idleTime = 0;
            }

            // i-- revisits the index that the removal shifted the next element into.
            for (int i = 0; i < notifications.Count; i++)
            {
                MinimapNotification note = notifications[i];
                if(note.time < 0)
                {
                    notifications.Remove(note);
                    i--;
                }
            }

            for (int i = 0; i < steps.Count; i++)
            {
                Step step = steps[i];
                if (step.time < 0)
                {
                    steps.Remove(step);
                    i--;
                }
            }

            if (currentAction != null)
            {
                currentAction.Process();
            }

            // Memory refreshes every 0.15 s. While there is no action and reaction is still
            // positive, the method returns before selection and base movement.
            updateTime -= UnityEngine.Time.deltaTime;
            if(updateTime <= 0)   
            {
                updateTime = updateDelay;
                memory.Step(updateDelay);
                memory.Fill(character.state.position.value);

                if(currentAction == null)
                {
                    reaction -= updateDelay;
                    if(reaction > 0) 
                        return;
                }
            }

            // A finished action is dropped before selection, so a new one is chosen this step.
            if(currentAction != null && currentAction.finished)
                DestroyAction();

            actionCheckTime -= UnityEngine.Time.deltaTime;
            if (actionCheckTime <= 0 || currentAction == null)
            {
                // With no action, selection runs every step; otherwise after about 0.5 s scaled by
                // a random factor.
                actionCheckTime = actionCheckDelay * GameLogic.random.GetRandom(1, 0.1f, 0.01f);
                CheckAction();
            }

            base.FixedUpdate();
        }

        protected void CheckAction()
        {
            if(character.playerObject.CheckState(PlayerState.Stunned, PlayerState.Hanged, PlayerState.Dead)) {
                return;
            }

            filteredActions.Clear();

            availableActions.ForEach(act =>
            {
                // With a current action, only actions of strictly higher breakability compete.
                if (currentAction != null && act.breakability <= currentAction.breakability)
                    return;

                // The draw happens before Check, but only actions that pass keep it as
                // resultPriority.
                var pr = GameLogic.random.GetRandom(act.priority, act.priorityDispersion);
                // An action whose Check fails is left out.
                if (!act.Check())
                    return;
                act.resultPriority = pr;
                this.filteredActions.Add(act);
            });

            if (filteredActions.Count == 0) return;

            // Groups by exact drawn priority, takes the highest group, and picks at random among
            // ties.
            var maxAct = filteredActions.GroupBy(act => act.resultPriority).OrderByDescending(act => act.Key).First();
            var newAction = maxAct.Random();

            // The candidate's drawn priority is compared with the current action's base priority.
            if (currentAction == null || (newAction != null && newAction.resultPriority > currentAction.priority))
            {
                DestroyAction();
                currentAction = newAction;
                currentAction.Prepare();
                if (!ActionManager.Instance.isReleaseVersion)
                    this.character.playerObject.debugStream.Send(character.playerObject.state.shortUsername + "\n" + aiRole + " " + aiLevel.level + "\n" + currentAction.Action.Replace(" to", string.Empty).Replace(" ", "\n"));
            }
        }
    }
}
