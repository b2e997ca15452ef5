/*
 * Animates a light seed along a curved path to a target over m_flyDuration. On arrival it adds its
 * carried amount to GuildManager's displayed light seed count and hides itself.
 */
using DG.Tweening;
using UnityEngine;

public class LightSeedObj : MonoBehaviour
{
    public float m_flyDuration = 0.8f;
    public float m_curveOffset = 1.5f;

    private int m_amount;

    // flies to the light seed counter, which then shows the amount it carries
    public void Play(int amount, Transform target)
    {
        m_amount = amount;
        gameObject.SetActive(true);

        Vector3 startPos = transform.position;
        // Keeps the seed's own z, so only x and y change during the flight.
        Vector3 endPos = new Vector3(target.position.x, target.position.y, startPos.z);
        // The bend comes from the midpoint moved up to m_curveOffset on each axis. For example, a
        // start of (0,0) and an end of (4,2) give a midpoint of (2,1) shifted by up to ±1.5 in x
        // and y.
        Vector3 midPos = Vector3.Lerp(startPos, endPos, 0.5f);
        midPos.x += Random.Range(-m_curveOffset, m_curveOffset);
        midPos.y += Random.Range(-m_curveOffset, m_curveOffset);

        // Kills any running tween first, so replaying restarts the flight from the current
        // position.
        transform.DOKill();
        transform.DOPath(new Vector3[] { midPos, endPos }, m_flyDuration, PathType.CatmullRom).SetEase(Ease.InSine).OnComplete(OnArrive);
    }

    private void OnArrive()
    {
        ManagerBase<GuildManager>.Instance.AddDisplayLightSeed(m_amount);
        gameObject.SetActive(false);
    }
}
