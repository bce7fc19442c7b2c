using UnityEngine;

/// <summary>
/// There are no members, so attaching this adds no behaviour.
/// </summary>
public class ScreenOverlayControl : MonoBehaviour {
}
