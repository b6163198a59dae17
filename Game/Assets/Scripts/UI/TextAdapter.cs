using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class TextAdapter : MonoBehaviour
    {
        private Text _label;

        /// <summary>
        /// Fetched on first use, since callers may use the adapter before its object wakes.
        /// </summary>
        private Text Label
        {
            get
            {
                if (_label == null)
                {
                    _label = GetComponent<Text>();
                }

                return _label;
            }
        }

        public string text
        {
            get => Label.text;
            set => Label.text = value;
        }

        public Color color
        {
            get => Label.color;
            set => Label.color = value;
        }
    }
}
