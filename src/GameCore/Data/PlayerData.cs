using GameCore.Common.Game.Controller.AI;

namespace GameCore.Data
{
    /// <summary>
    /// Per-match reactive state of one player. The is* flags follow state and change only when
    /// their own value changes.
    /// </summary>
    public class PlayerData
    {
        public string username;
        public bool ai;
        public AIRole aiRole;
        public int aiLevel;
        public StoragePlayerData_Character character;

        public Cell<PlayerState> state = new Cell<PlayerState>();
        public Cell<PlayerActivity> activity = new Cell<PlayerActivity>();
        public Cell<Point> position = new Cell<Point>();
        public Cell<float> rotation = new Cell<float>();
        public Cell<float> recovery = new Cell<float>();
        public FloatCell fear = new FloatCell();

        private Cell<bool> dead = new Cell<bool>();
        private Cell<bool> wounded = new Cell<bool>();
        private Cell<bool> escaped = new Cell<bool>();
        private Cell<bool> hanged = new Cell<bool>();

        public PlayerData()
        {
            state.Bind(val =>
            {
                dead.value = val == PlayerState.Dead;
                wounded.value = val == PlayerState.Wounded;
                escaped.value = val == PlayerState.Escaped;
                hanged.value = val == PlayerState.Hanged;
            });
        }

        /// <summary>
        /// The side comes from the character played.
        /// </summary>
        public Role role
        {
            get { return CharactersStorage.Characters[character.id].role; }
        }

        /// <summary>
        /// The name cut to 10 characters, for map labels and messages.
        /// </summary>
        public string shortUsername
        {
            get { return username == null || username.Length <= 10 ? username : username.Substring(0, 10) + "."; }
        }

        public ICell<bool> isDead { get { return dead; } }
        public ICell<bool> isWounded { get { return wounded; } }
        public ICell<bool> isEscaped { get { return escaped; } }
        public ICell<bool> isHanged { get { return hanged; } }
    }
}
