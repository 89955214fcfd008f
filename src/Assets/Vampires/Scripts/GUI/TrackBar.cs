using UnityEngine;

/// <summary>
/// The thumb of a Slider (on a tk2d sprite): the slider moves it and measures it by its sprite.
/// </summary>
public class TrackBar : MonoBehaviour
{
}
