/*
 * Runs a scripted dialogue chosen by DialogueType from Dialogues. StartDialogue resets the line
 * index and shows the first line, and each later mouse click in Update either steps the text
 * coroutine or shows the next line. ShowNextDialogue places avatars through the AvatarController
 * on this GameObject, fills one of three boxes, fires the progress callback and spawns any prefab
 * attached to the line. After the last line, DialogueEnd hides everything and clears
 * DialogueRunning.
 */
using UnityUtilities;
using System.Collections;
using TMPro;
using System.Linq;
using UnityEngine;

namespace SiegeCastles
{
    public class DialogueManager : ImmortalSingletonBase<DialogueManager>
    {
        /// <summary>
        /// Receives each line as it is shown, and null once the dialogue has run out of lines.
        /// </summary>
        public delegate void OnProgressDialogueCallback(DialogueConfiguration.DialogueLine line);

        public DialogueConfiguration[] Dialogues;
        private DialogueConfiguration _activeDialogue;

        public bool DialogueRunning { get; private set; }

        [SerializeField] DialogueBox _leftDialogue, _middleDialogue, _rightDialogue;
        int _textIndex;
        [SerializeField] GameObject _storyCanvas;

        OnProgressDialogueCallback _progressCallback;
        AvatarController _avatarController;
        private IEnumerator _showDialogueCoroutine;

        void Awake()
        {
            if (!InitializeSingleton(this)) return;

            // Expects AvatarController on the same GameObject; otherwise GetComponent returns null
            // and every later avatar call throws.
            _avatarController = GetComponent<AvatarController>();

            _storyCanvas.SetActive(false);
        }

        void Update()
        {
            if (DialogueRunning)
            {
                if (InputManager.IsMouseButtonDown(0))
                {
                    // PlayText sets its text on the first step and finishes on the next, so
                    // MoveNext returning false means the line is fully shown and the click
                    // advances to the next line; while steps remain, the click only steps it.
                    if (_showDialogueCoroutine == null || !_showDialogueCoroutine.MoveNext())
                    {
                        ShowNextDialogue();
                    }
                }
            }
        }

        public void StartDialogue(DialogueType dialogueType, OnProgressDialogueCallback callback = null)
        {
            // A second start while one is running is ignored, so the current dialogue and callback
            // are kept.
            if (DialogueRunning) return;
            DialogueRunning = true;
            _textIndex = -1;
            // First throws if no configuration has this type.
            _activeDialogue = Dialogues.First(dialogue => dialogue.DialogueType == dialogueType);
            _progressCallback = callback;

            _avatarController.AvatarHideLeft();
            _avatarController.AvatarHideRight();

            ShowNextDialogue();
        }

        /// <summary>
        /// With three lines the index goes from -1 to 0, 1 and 2 on successive calls; at 2 the
        /// check 2 &lt; 2 fails and the end branch runs.
        /// </summary>
        protected void ShowNextDialogue()
        {
            if (_activeDialogue != null && _textIndex < _activeDialogue.DialogueLines.Length - 1)
            {
                _storyCanvas.SetActive(true);

                // All boxes are hidden and wiped first so that only the box for this line stays
                // visible.
                _leftDialogue.Hide();
                _middleDialogue.Hide();
                _rightDialogue.Hide();
                ResetTextBoxes();

                _textIndex++;

                DialogueConfiguration.DialogueLine line = _activeDialogue.DialogueLines[_textIndex];

                //set avatar
                Avatar avatarIndex = line.CharacterAvatar;
                // The speaker appears on their side and the other side is hidden or darkened; any
                // other position leaves both avatars as they were.
                if (line.CharacterPosition == Position.Left)
                {
                    _avatarController.AvatarAppearLeft(avatarIndex);
                    if (line.HideOther)
                    {
                        _avatarController.AvatarHideRight();
                    }
                    else
                    {
                        _avatarController.AvatarDarkRight();
                    }
                }
                else if (line.CharacterPosition == Position.Right)
                {
                    _avatarController.AvatarAppearRight(avatarIndex);
                    if (line.HideOther)
                    {
                        _avatarController.AvatarHideLeft();
                    }
                    else
                    {
                        _avatarController.AvatarDarkLeft();
                    }
                }

                TMP_Text dialogueBoxText = null;
                if (line.DialoguePosition == Position.Left)
                {
                    _leftDialogue.Show();
                    dialogueBoxText = _leftDialogue.Text;
                }
                else if (line.DialoguePosition == Position.Right)
                {
                    _rightDialogue.Show();
                    dialogueBoxText = _rightDialogue.Text;
                }
                else if (line.DialoguePosition == Position.Middle)
                {
                    _middleDialogue.Show();
                    dialogueBoxText = _middleDialogue.Text;
                }

                // If the box position matches none of the three, no text is shown and the previous
                // coroutine reference stays in place.
                if (dialogueBoxText != null)
                {
                    _showDialogueCoroutine = PlayText(TranslationService.Instance.Get(line.LineKey), dialogueBoxText);

                    StartCoroutine(_showDialogueCoroutine);
                }

                if (_progressCallback != null)
                {
                    _progressCallback.Invoke(line);
                }

                if (line.ActivateThis != null)
                {
                    Instantiate(line.ActivateThis);
                }
            }
            else
            {
                if (_progressCallback != null)
                {
                    _progressCallback.Invoke(null);
                }

                DialogueEnd();
            }
        }

        public void DialogueEnd()
        {
            ResetTextBoxes();

            _leftDialogue.Hide();
            _middleDialogue.Hide();
            _rightDialogue.Hide();

            _avatarController.AvatarHideLeft();
            _avatarController.AvatarHideRight();

            _storyCanvas.SetActive(false);

            DialogueRunning = false;
        }

        void ResetTextBoxes()
        {
            _rightDialogue.Wipe();
            _middleDialogue.Wipe();
            _leftDialogue.Wipe();
        }

        IEnumerator PlayText(string textString, TMP_Text textComponent)
        {
            textComponent.text = textString;
            yield return null;
        }
    }
}
