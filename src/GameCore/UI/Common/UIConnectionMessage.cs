/*
 * Shows a waiting message on a pooled panel; Set replaces the text, and a null message falls back
 * to the built-in default.
 */
namespace GameCore.UI.Common
{
    public class UIConnectionMessage : UnityEngine.MonoBehaviour , UIRootNode
    {
        private const string defaultMessage = "Идёт взаимодействие с сервером. Пожалуйста, подождите...";
        public UILabel mainLabel;
        private string currentMessage;

        public static UIConnectionMessage inst
        {
            get { return GameCore.Common.StateMachine.PanelPool.Get<UIConnectionMessage>(); }
        }

        /// <summary>
        /// Refreshes on enable, so a message set while the panel was hidden appears when it opens.
        /// </summary>
        private void OnEnable()
        {
            UpdateText();
        }

        public void Set(string txt)
        {
            currentMessage = txt;
            UpdateText();
        }

        private void UpdateText()
        {
            if (currentMessage != null)
                mainLabel.text = currentMessage;
            else
                mainLabel.text = defaultMessage;
        }
    }
}
