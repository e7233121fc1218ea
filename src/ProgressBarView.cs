/*
 * Drives a horizontal progress bar by setting the width of the FillArea child under Mask, and
 * updates it from "game.load" broadcasts while the object is enabled.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using Spine;
using Zenlarel;

public class ProgressBarView : Receptor
{
    private float m_MinValue;    //最小值
    private float m_MaxValue;    //最大值
    private RectTransform m_FillAreaRectTr;     //拉伸RictTran

    public float value
    {
        get //getter读方法
        {
            // Inverts the setter by taking the width above the minimum over the range, clamped, so
            // a width of 107.5 in a 0..215 range reads back 0.5.
            return Mathf.Clamp01((m_FillAreaRectTr.sizeDelta.x - m_MinValue) / (m_MaxValue - m_MinValue));    //当前值
        }
        set //setter写方法
        {
            float progressValue = Mathf.Clamp01(value);     //获取0~1的数值
            Vector2 sizeDelta = m_FillAreaRectTr.sizeDelta;
            // Maps 0..1 linearly onto width; a 200-wide mask gives a maximum of 215, so 0.5 gives
            // 107.5.
            sizeDelta.x = m_MinValue + (m_MaxValue - m_MinValue) * progressValue;
            m_FillAreaRectTr.sizeDelta = sizeDelta;
        }
    }

    private void Awake()
    {
        RectTransform mask = transform.Find("Mask") as RectTransform;
        m_FillAreaRectTr = mask.Find("FillArea") as RectTransform;
        m_MinValue = 0;
        m_MaxValue = mask.sizeDelta.x + 15;
        value = 0;
    }

    void Start()
    {
    }

    void OnEnable()
    {
        //接收者看什么频道
        ReceptorManager.Instance.AddReceptor("game.load", this);
    }

    void OnDisable()
    {
        //接收者生命周期结束 不继续看
        ReceptorManager.Instance.RemoveReceptor("game.load", this);
    }

    public override void OnNotification(string p_event, params object[] p_data)
    {
        if (p_event == "game.load")
        {
            // The first payload item must be a boxed float, since this unboxing cast accepts no
            // other numeric type.
            float num = (float)p_data[0];
            value = Mathf.Clamp01(num);
        }
    }

    public void OnComplete(TrackEntry trackEntry)
    {
    }
}
