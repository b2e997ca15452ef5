/*
 * Fades in the fairy's evolved sprite, waits one second, then moves and shrinks toward the fairy.
 * When it arrives, it tells the fairy to evolve and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeeperOfTheLightEvolve : MonoBehaviour
{
    public tk2dSprite fairySprite;
    private PlayerFairy _fairy;


    public void SetUpEvolveFairy(PlayerFairy fairy)
    {
        _fairy = fairy;
        fairySprite.SetSprite(fairy.m_fairyEvolvedSprite);
        fairySprite.SetAlpha(0);
        StartCoroutine(FlyToMyFairy());
    }

    private IEnumerator FlyToMyFairy()
    {
        fairySprite.DoTweenFade(0.8f,1);
        yield return new WaitForSeconds(1);

        float lerp = 0;
        Vector3 startPos = transform.position;

        while (lerp < 1)
        {
            // Halving deltaTime makes the lerp take about two seconds, and the fairy's position is
            // re-read each frame, so a moving fairy is followed.
            lerp += Time.deltaTime/2;
            transform.position = Vector3.Lerp(startPos,_fairy.transform.position, lerp);
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one*0.2f, lerp);
            yield return null;
        }
        
        _fairy.EvolveFairy();
        Destroy(gameObject);
    }
}
