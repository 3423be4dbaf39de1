// Stand-in for Unity UI and TextMeshPro.

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new();

        public class ButtonClickedEvent
        {
            Action calls;

            public void AddListener(Action call) => calls += call;
            public void Invoke() => calls?.Invoke();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
    }

    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}
