// Stand-in for NGUI's UIPlaySound: the clip a button plays when tapped. This engine has no audio
// output, so a tap plays nothing; the clip is kept for the code that reads it.
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
}
