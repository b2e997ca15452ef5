/*
 * Blocking overlay shown while a request is pending. Activate shows it and centres it horizontally
 * on the current camera, either the main one or the guild boss one. It also disables the back
 * button and starts animating dots after m_text. Deactivate re-centres it, restores the back
 * button and hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RequestBlockerUI : MonoBehaviour
{
    /// <summary>
    /// Base text for the dot animation; AnimateText copies it once when it starts.
    /// </summary>
    public string m_text;
    public tk2dTextMesh m_requestTxt;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        gameObject.SetActive(true);

        if (MainCameraSystem.CurrCamType == MainCameraSystem.CAMERA_TYPE.Main)
        {
            transform.SetPositionX(MainCameraSystem.MainCamera.transform.position.x);
        }
        else
        {
            transform.SetPositionX(MainCameraSystem.GuildBossCamera.transform.position.x);
        }

        ManagerBase<StageManagerUI>.Instance.EnableBackButton(false);

        StartCoroutine(AnimateText());
    }

    /// <summary>
    /// Takes effect on the next Activate, because a running AnimateText keeps the copy it made when
    /// it started.
    /// </summary>
    public void SetText( string text )
    {
        m_text = text;
    }

    public void Deactivate()
    {
        if (MainCameraSystem.CurrCamType == MainCameraSystem.CAMERA_TYPE.Main)
        {
            transform.SetPositionX(MainCameraSystem.MainCamera.transform.position.x);
        }
        else
        {
            transform.SetPositionX(MainCameraSystem.GuildBossCamera.transform.position.x);
        }

        ManagerBase<StageManagerUI>.Instance.EnableBackButton(true);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Loops until the object is disabled, adding one dot per second and resetting after three;
    /// e.g. "Wait", "Wait.", "Wait..", "Wait...", then "Wait" again.
    /// </summary>
    IEnumerator AnimateText()
    {
        int count = 0;
        string text = m_text;

        float waitTime = 1;

        while(true)
        {
            m_requestTxt.text = text;
            yield return new WaitForSeconds(waitTime);

            text += ".";
            ++count;

            // count reaches 4 only after the fourth dot is added, so that string is replaced
            // before it is ever shown.
            if(count > 3)
            {
                text = m_text;
                count = 0;
            }
        }
    }
}
