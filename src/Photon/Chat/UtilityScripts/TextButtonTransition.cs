/*
 * Swaps a Text's color between NormalColor and HoverColor as the pointer enters and leaves it, and
 * resets it to NormalColor whenever the component is enabled or disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Photon.Chat.UtilityScripts
{
    [RequireComponent(typeof(Text))]
    public class TextButtonTransition : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Text _text;

        public Selectable Selectable;
        public Color NormalColor = Color.white;
        public Color HoverColor = Color.black;

        public void Awake()
        {
            // Cached in Awake because OnEnable reads it and runs right after Awake.
            _text = GetComponent<Text>();
        }

        public void OnEnable()
        {
            _text.color = NormalColor;
        }

        public void OnDisable()
        {
            _text.color = NormalColor;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover changes are skipped while the linked Selectable is not interactable; with no
            // Selectable set they always apply.
            if (Selectable == null || Selectable.IsInteractable())
            {
                _text.color = HoverColor;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (Selectable == null || Selectable.IsInteractable())
            {
                _text.color = NormalColor;
            }
        }
    }
}
