using UnityEngine;

/// <summary>
/// Plays animations on the Spine skeleton of its object.
/// </summary>
public class SpineUtil : MonoBehaviour
{
    public void UI_SetAnimation(int trackIndex, string animationName, bool loop)
    {
        GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(trackIndex, animationName, loop);
    }
}
