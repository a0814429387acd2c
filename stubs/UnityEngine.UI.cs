// Stand-in for Unity's UI (part of the Unity engine stand-in, see UnityEngine.cs): only the members
// that the game's scripts and the console host use. Nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Slider : Behaviour
    {
        private float current;
        public float minValue, maxValue = 1;

        /// <summary>Held within minValue..maxValue.</summary>
        public float value
        {
            get => current;
            set => current = Math.Clamp(value, minValue, maxValue);
        }
    }
}
