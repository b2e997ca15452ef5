/*
 * Floating damage number that counts up to a total. SetText places and activates the object and
 * splits the damage into m_numSection equal steps over animTime. The coroutine then adds one step
 * per interval while enlarging the text every fifth of the time. Afterwards it snaps to the exact
 * total at full size, holds for m_textDisplayTime, fades out over m_alphaFadeTime and deactivates
 * the object.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class AnimateTextDamage : MonoBehaviour
{
    public tk2dTextMesh m_displayTxt;

    public int m_numSection = 20;
    public float m_textDisplayTime = 1f;
    public float m_alphaFadeTime = 0.5f;

    public float m_minSize = 0.5f;
    public float m_maxSize = 1f;

    /// <summary>
    /// Recomputed by each SetText call.
    /// </summary>
    private float m_timePerSection = 0.1f;

    private float m_animTime;
    private float m_textGrowTime;
    private BigNumber m_totalDamage;
    private BigNumber m_perHitDamage;

    public float TextAlpha
    {
        get { return m_displayTxt.color.a; }
        set { m_displayTxt.color = new Color(m_displayTxt.color.r, m_displayTxt.color.g, m_displayTxt.color.b, value); }
    }

    private void Start()
    {
        this.gameObject.SetActive(false);
    }

    public void SetText(Vector3 pos, BigNumber damage, float animTime)
    {
        this.gameObject.SetActive(true);
        transform.position = pos;

        m_animTime = animTime;
        m_totalDamage = damage;
        // For example, animTime 2 with 20 sections gives a step every 0.1 s, 1000 damage gives 50
        // per step, and the text grows every 0.4 s.
        m_timePerSection = animTime / m_numSection;
        m_perHitDamage = damage / m_numSection;
        m_textGrowTime = animTime * 0.2f;

        transform.SetLocalScale(m_minSize, m_minSize);

        Animate();
    }

    private void Animate()
    {
        StartCoroutine(TextAnimRoutine());
    }

    private IEnumerator TextAnimRoutine()
    {
        TextAlpha = 1f;

        if (m_numSection <= 0)
        {
            m_numSection = 1;
        }

        BigNumber currDamage = BigNumber.ZERO;

        float timer = 0f;
        float textGrowTimer = 0f;

        // Each growth adds a fifth of the size range. The end of the animation sets the scale to
        // m_maxSize exactly, whatever was reached.
        float sizePerGrow = (m_maxSize - m_minSize) * 0.2f;

        while (m_animTime > 0f)
        {
            timer += Time.deltaTime;
            if (timer > m_timePerSection)
            {
                currDamage += m_perHitDamage;

                m_displayTxt.text = CalculationSystem.ValueToString(currDamage);

                // The timer resets to zero and drops any overshoot. On slow frames fewer steps may
                // fire, which is why the exact total is written afterwards.
                timer = 0f;
            }

            textGrowTimer += Time.deltaTime;
            if (textGrowTimer > m_textGrowTime)
            {
                m_displayTxt.transform.localScale += new Vector3(sizePerGrow, sizePerGrow, 0f);
                m_displayTxt.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0f), 0.15f, 10, 1);
                textGrowTimer = 0f;
            }

            m_animTime -= Time.deltaTime;

            yield return null;
        }

        // The exact total replaces the running sum, which can fall short of it.
        m_displayTxt.text = CalculationSystem.ValueToString(m_totalDamage);
        m_displayTxt.transform.SetLocalScale(m_maxSize, m_maxSize);
        m_displayTxt.transform.DOPunchScale(new Vector3(0.45f, 0.45f, 0f), 0.15f, 10, 1);

        yield return new WaitForSeconds(m_textDisplayTime);

        while (TextAlpha > 0f)
        {
            // Alpha drops by 1 / m_alphaFadeTime per second, so a fade from 1 takes
            // m_alphaFadeTime seconds.
            float alpha = Time.deltaTime / m_alphaFadeTime;
            TextAlpha -= alpha;
            yield return null;
        }

        // Deactivated at the end so the object can be reused by the next SetText call.
        this.gameObject.SetActive(false);
    }
}
