// Stand-in for Unity's UI: the members of RawImage, Text and Button that the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI;

public class RawImage : MonoBehaviour
{
    public Color color = new Color { a = 1 };
}

public class Text : MonoBehaviour
{
    public string text;
}

public class Button : MonoBehaviour
{
    public ButtonClickedEvent onClick = new ButtonClickedEvent();

    internal override Component Clone()
    {
        Button copy = (Button)base.Clone();
        copy.onClick = new ButtonClickedEvent();
        return copy;
    }

    public class ButtonClickedEvent
    {
        private readonly List<Action> listeners = new();

        public void AddListener(Action call) => listeners.Add(call);

        public void Invoke() => listeners.ForEach(call => call());
    }
}
