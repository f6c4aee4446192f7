// Stand-in for the Unity engine's UI components (Button, Image), UnityEvent callbacks and Font.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        /// <summary>
        /// Only a call to Invoke fires onClick here, where Unity also fires it when the button is
        /// clicked.
        /// </summary>
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }
}

namespace UnityEngine
{
    public class Font : Object { }
}
