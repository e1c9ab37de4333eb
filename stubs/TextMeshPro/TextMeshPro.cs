// Stand-in for TextMesh Pro's 3D text component: only its text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text;
    }
}
