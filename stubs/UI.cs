// Stand-in for the game engine: UI components, UI events and the event system's taps.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    // Listeners run in the order added; what one throws is printed and the others still run.
    public class UnityEvent : UnityEventBase {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke() {
            foreach (UnityAction listener in listeners.ToArray()) {
                try {
                    listener();
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0) {
            foreach (UnityAction<T0> listener in listeners.ToArray()) {
                try {
                    listener(arg0);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public Sprite sprite;

        public RectTransform rectTransform => (RectTransform)transform;

        // Sizes the object to its sprite's texture.
        public void SetNativeSize() {
            if (sprite != null && sprite.texture != null) {
                rectTransform.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
            }
        }
    }

    public class Text : Behaviour {
        public string text = "";
    }

    public class Button : Behaviour {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Behaviour {
        public class ToggleEvent : UnityEvent<bool> { }

        public bool isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
    }

    public class ScrollRect : Behaviour { }
}

namespace UnityEngine {
    // The player's taps on the UI, for the start and the tests (not part of the engine's own API).
    public static class EventSystem {
        // Taps the nth active Button on an object of that name (scene order); its onClick runs only
        // while the button is enabled. False when there is no such button.
        public static bool click(string name, int nth = 1) {
            Button button = find<Button>(name, nth, false);
            if (button == null) {
                return false;
            }
            if (button.enabled) {
                button.onClick.Invoke();
            }
            return true;
        }

        // Flips the nth active, enabled Toggle on an object of that name and fires onValueChanged.
        // False when there is no such toggle.
        public static bool toggle(string name, int nth = 1) {
            Toggle toggle = find<Toggle>(name, nth, true);
            if (toggle == null) {
                return false;
            }
            toggle.isOn = !toggle.isOn;
            toggle.onValueChanged.Invoke(toggle.isOn);
            return true;
        }

        static T find<T>(string name, int nth, bool enabledOnly) where T : Behaviour {
            foreach (GameObject g in Engine.sceneObjects()) {
                if (g.name != name) {
                    continue;
                }
                foreach (T c in g.GetComponents<T>()) {
                    if ((!enabledOnly || c.enabled) && --nth == 0) {
                        return c;
                    }
                }
            }
            return null;
        }
    }
}
