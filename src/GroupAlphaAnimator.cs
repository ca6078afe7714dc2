/*
 * Fades a group of T components in or out by scaling the alpha of the group's tint over a given
 * time. Unity calls Update only while the component is enabled, so enabled doubles as the
 * animating flag: startAnimation turns it on and stopAnimation turns it off. Requests to recollect
 * widgets that arrive before Start or during a fade set m_NeedToUpdate and run when the animation
 * stops.
 */
using UnityEngine;
using System;

public abstract class GroupAlphaAnimator<T> : MonoBehaviour where T : Component
{
    public Action<bool> OnComplete;
    private float m_AllTime;
    private float m_CurTime;

    private bool m_FadeIn;

    private bool m_NeedToUpdate;
    private ColorGroup<T> m_Group;

    protected abstract ColorGroup<T> createGroup();

    void Start()
    {
        m_Group = createGroup();

        m_FadeIn = true;
        // Start runs while enabled is still true, so this call is only deferred; stopAnimation
        // below disables the component and then performs it.
        UpdateWidgets();

        stopAnimation();
    }

    void Update()
    {
        m_CurTime += Time.deltaTime;
        updateAlpha(m_CurTime / m_AllTime);

        if (m_CurTime >= m_AllTime)
        {
            stopAnimation();
            SaveCalls.Call(OnComplete, m_FadeIn);
        }
    }

    public void UpdateWidgets()
    {
        if (m_Group == null || isAnimationInProgress())
        {
            m_NeedToUpdate = true;
            return;
        }

        m_NeedToUpdate = false;
        m_Group.UpdateWidgets();
    }

    public void FadeIn(float time)
    {
        startAnimation(time, true);
    }

    public void FadeOut(float time)
    {
        startAnimation(time, false);
    }

    public void InstantFadeIn()
    {
        m_FadeIn = true;
        updateAlpha(1);
        stopAnimation();
    }

    public void InstantFadeOut()
    {
        m_FadeIn = false;
        updateAlpha(1);
        stopAnimation();
    }

    private void updateAlpha(float progress)
    {
        if (m_Group == null)
            return;

        progress = Mathf.Clamp01(progress);
        if (!m_FadeIn)
            progress = 1 - progress;

        Color tint = Color.white;
        // Fading out at progress 0.25 gives alpha 0.75; fading in at the same point gives 0.25.
        tint.a *= progress;
        m_Group.Tint(tint);
    }

    private void startAnimation(float time, bool fadeIn)
    {
        m_FadeIn = fadeIn;

        m_AllTime = time;
        m_CurTime = 0;
        enabled = true;
    }

    private void stopAnimation()
    {
        enabled = false;
        if (m_NeedToUpdate)
            UpdateWidgets();
    }

    private bool isAnimationInProgress()
    {
        return enabled;
    }
}
