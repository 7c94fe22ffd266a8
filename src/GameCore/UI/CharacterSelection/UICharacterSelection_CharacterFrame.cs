/*
 * One slot on the character selection screen, showing a character's level, name and avatar, or a
 * closed placeholder. Init maps a slot number to a character id from CharactersStorage's
 * charactersSurvivals or charactersManiaks list. A click on a closed slot plays an error sound and
 * shows a tooltip; otherwise it hands this frame to UICharacterSelection.SelectCharacter.
 * SetActivatedState dims the avatar, labels and overlay when the slot is not the active one.
 */
using GameCore.Common.AudioSystem;
using GameCore.Data;
using ResourceCollection;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_CharacterFrame: MonoBehaviour
    {
        public GameObject closedFrame;
        public GameObject mainFrame;
        public GameObject mainFrameOverlay;
        public UILabel labelLevel;
        public UILabel labelName;
        public UI2DSprite sprAvatar;
        public GameObject objNameBackgroud;

        /// <summary>
        /// charId is -1 for an empty slot; Init sets it and resets charTag to null on every call.
        /// </summary>
        [System.NonSerialized]
        public int charId;
        [System.NonSerialized]
        public string charTag = null;

        public bool isManiakValue;

        /// <summary>
        /// Level of this slot's character from player data; read it only after Init has set a real
        /// charId.
        /// </summary>
        public int getLevelValue
        {
            get{
                return StoragePlayerData.inst.dictionaryCharacters[charId].level;
            }
        }

        public void Init(bool isManiak, int num)
        {
            bool isFrameActive = false;

            charTag = null;
            charId = -1;

            // A survival slot opens only when num is below survivalsCountForPlayer, and a maniak
            // slot only when num is below that list's count. Otherwise the slot stays closed with
            // charId -1 and a default avatar for its number.
            if(!isManiak && CharactersStorage.survivalsCountForPlayer > num)
            {
                isFrameActive = true;
                charId = CharactersStorage.charactersSurvivals[num];
            }
            else
            if(isManiak && CharactersStorage.charactersManiaks.Count > num)
            {
                isFrameActive = true;
                charId = CharactersStorage.charactersManiaks[num];
            }

            if(isFrameActive)
            {
                labelLevel.text = getLevelValue.ToString();
                labelName.text = CharactersStorage.Characters[charId].name;
                MainResourcesCollection.GetCharacterAvatar(charId, sprAvatar);
            }
            else
            {
                labelLevel.text = string.Empty;
                labelName.text = string.Empty;
                sprAvatar.sprite2D = MainResourcesCollection.GetDefaultAvatar(num, isManiak);
            }

            ReactiveUI.SetActiveSafe(closedFrame, !isFrameActive);

            // Slots after the fourth (num above 3) tint their closed frame gray.
            if(num > 3)
            {
                closedFrame.GetComponent<UIWidget>().color = Color.gray;
            }

            ReactiveUI.SetActiveSafe(objNameBackgroud, isFrameActive);
            isManiakValue = isManiak;
        }

        private void Awake()
        {
            // Clearing onClick first makes OnPressAction the only click handler on this button.
            GetComponent<GalvaroSimpleButton>().onClick.Clear();
            EventDelegate.Add(GetComponent<GalvaroSimpleButton>().onClick, () => {
                OnPressAction();
            });
        }

        private void OnPressAction()
        {
            // The closed frame's visibility, set in Init, decides whether the slot can be picked.
            if(closedFrame.gameObject.activeSelf)
            {
                AudioManager.Play(AudioList.MenuClickError);
                TooltipManager.instance.SetSpeachText(gameObject, "Персонаж вам пока недоступен", 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 70);
            }
            else
            {
                AudioManager.Play(AudioList.MenuClick);
                UICharacterSelection.instance.SelectCharacter(this);
            }
        }

        public void SetActivatedState(bool isActive)
        {
            if(charId < 0)
            {
                isActive = false;
            }

            // Inactive tints are: avatar white·0.9 + black·0.1 = (0.9, 0.9, 0.9, alpha 1), labels
            // gray, overlay (0.4, 0.4, 0.4, alpha 1). An empty slot (charId < 0) always looks
            // inactive.
            sprAvatar.color = isActive ?
                       Color.white :
                       Color.white * 0.9f + Color.black * 0.1f;

            labelLevel.color = labelName.color = isActive ?
                                               Color.white :
                                               Color.gray;

            mainFrameOverlay.GetComponent<UIWidget>().color = isActive ?
                                                              Color.white :
                                                              Color.white * 0.4f + Color.black * 0.6f;
        }
    }
}
