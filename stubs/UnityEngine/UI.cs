// Stand-in for Unity's UI, events and the scene and social namespaces the scripts name: only the
// members the game's scripts and the player call. Not the engine itself.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates the Unity event and UI types the game uses; Invoke calls a snapshot of the
    /// listeners, so changes made during a call apply next time.
    /// </summary>
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();

        internal override void ResetCopy() { onClick = new UnityEvent(); }
    }

    public class Scrollbar : Selectable
    {
        public float size = 1;
        public float value;
    }
}

namespace UnityEngine.SceneManagement { public static class SceneManager { } }

namespace UnityEngine.SocialPlatforms { public interface ISocialPlatform { } }
