/*
 * Renders an on/off option backed by a ConfigurationResponder on the same GameObject. Awake finds
 * the responder, Start reads its state, and each click on the button is forwarded to it. After a
 * click the state is re-read, and if it changed, the on or off container and the bump target are
 * swapped. Options with requiresConstantUpdates also poll the responder every frame to pick up
 * changes made elsewhere.
 */
using UnityEngine;

public class ConfigurationOption : MonoBehaviour, BasicButton.IClickHandler
{
        ConfigurationResponder responder;
        [SerializeField]
        BasicButton button;
        [SerializeField]
        RectTransform onBump;
        [SerializeField]
        RectTransform offBump;
        [SerializeField]
        RectTransform onContainer;
        [SerializeField]
        RectTransform offContainer;
        [SerializeField]
        bool requiresConstantUpdates;

        bool BasicButton.IClickHandler.OnClicked(BasicButton source)
        {
                // Returns false for any other button; true means this option handled the click.
                if (source == button)
                {
                        responder.OnClicked();

                        // The state is re-read rather than assumed flipped, so the visuals follow
                        // what the responder actually reports.
                        bool newState = responder.CurrentState;
                        if (state != newState)
                        {
                                state = newState;
                                UpdateVisuals();
                        }

                        return true;
                }
                return false;
        }

        protected void Awake()
        {
                responder = GetComponent<ConfigurationResponder>();
        }

        protected void Start()
        {
                state = responder.CurrentState;
                UpdateVisuals();
        }

        protected void Update()
        {
                if (requiresConstantUpdates)
                {
                        bool newState = responder.CurrentState;
                        if (state != newState)
                        {
                                state = newState;
                                UpdateVisuals();
                        }
                }
        }

        bool state;

        void UpdateVisuals()
        {
                button.BumpTarget = state ? onBump : offBump;
                onContainer.gameObject.SetActive(state);
                offContainer.gameObject.SetActive(!state);
        }
}
