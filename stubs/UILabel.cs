// Stand-in for NGUI's UILabel: a label component with its text. It draws nothing.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}
