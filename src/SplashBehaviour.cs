/*
 * Renders a camera into a runtime render texture shown through a RawImage whose material masks it,
 * keeps this object across scene loads, and plays the logo's "show" animation. Start wires the
 * texture, applies the mask, starts the animation and subscribes to its completion; OnDestroy
 * detaches and frees the texture.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class SplashBehaviour : MonoBehaviour
{

    public RawImage image;
    public Camera camera;

    public SpineUtil logo;
    public Slider m_ProgressBar;

    RenderTexture renderTexture;

    void Start ()
    {
        DontDestroyOnLoad(gameObject);
        renderTexture = MiscUtil.CreateRenderTexture();
        camera.targetTexture = renderTexture;
        image.texture = renderTexture;

        // CalcScale(1) is 0.3 + 3.1^3.5 - 1, about 51.8, while ratio 0 gives 0.3.
        Change(true, CalcScale(1));
        logo.UI_SetAnimation(0, "show", false);

        try
        {
            // A missing SkeletonGraphic or other failure here is only logged, so startup
            // continues.
            var skeleton = logo.GetComponent<Spine.Unity.SkeletonGraphic>();
            skeleton.AnimationState.Complete += OnComplete;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    void OnComplete(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.animation.name == "show")
        {
        }
    }

    public void ContinueProgress(float duration)
    {
        // Tweens from the slider's current value up to 1 over duration seconds.
        LTDescr ltDescr = LeanTween.value(gameObject, m_ProgressBar.value, 1f, duration);
        ltDescr.setOnUpdate((float value) => 
        {
            m_ProgressBar.value = value;
        });
    }
    void Change (bool blank, float scale)
    {
        // Dividing by the main camera's aspect means scale 2 on a 16:9 screen gives a Y scale of
        // about 1.125.
        float scaleY = scale / Camera.main.aspect;

        if (blank)
        {
            image.material.SetFloat("_MaskPivotX", -0.5f);
            image.material.SetFloat("_MaskPivotY", 0.5f);
        }
        else
        {
            image.material.SetFloat("_MaskPivotX", 0.5f);
            image.material.SetFloat("_MaskPivotY", 0.5f);
        }

        image.material.SetFloat("_MaskScaleX", scale);
        image.material.SetFloat("_MaskScaleY", scaleY);

    }

    float CalcScale (float ratio)
    {
        return 0.3f + Mathf.Pow(3.1f, 3.5f * ratio) - 1;
    }

    void OnDestroy ()
    {
        // Cleared first so the camera no longer targets the texture being destroyed.
        camera.targetTexture = null;
        if (renderTexture != null)
        {
            Destroy(renderTexture);
            renderTexture = null;
        }
    }


}
