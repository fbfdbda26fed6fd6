// Stand-in for TextMesh Pro (TMPro): a text component with no renderer.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text;
    }
}
