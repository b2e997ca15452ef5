using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Loads comic prefabs, runs them one at a time, and tracks which comic types have been unlocked.
/// SpawnComic hides the main camera and stores a callback, and DeactivateComic restores the camera,
/// destroys the comic and fires that callback. PlaySeqComic relies on this callback to play a range
/// of comics one after another inside a coroutine. The unlocked list is saved and restored as JSON.
/// </summary>
public class ComicManager : ManagerBase<ComicManager>, ISaveGameDataHandler
{
    private ComicUI m_currComic;

    public Callback m_endOfComicScene;
    public Callback m_endOfSeqComicScene;

    public List<COMIC_TYPE> m_unlockComic = new List<COMIC_TYPE>();

    public bool IsComicRunning
    {
        get { return m_currComic != null; }
    }

    protected override void InitManager()
    {
        SaveSystem.RegisterSaveKey("COMIC_KEY", this);
    }

    protected override void StartManager()
    {
    }

    //-------------------------------------------------------------------------------------------------
    //Functions
    //-------------------------------------------------------------------------------------------------

    public void SpawnComic(COMIC_TYPE type, Callback endOfComicCallback = null)
    {
        // The main camera stays off until DeactivateComic turns it back on.
        MainCameraSystem.SetActiveMainCam(false);

        AudioManager.Instance.PlaySFX(AudioDefination.COMIC_NEXT, 0);

        //get data
        var data = ComicSettings.Instance.GetComicDataByType(type);
        if (data != null)
        {
            var prefab = (GameObject) Resources.Load(data.ResourcePath);
            var comicobj = Instantiate(prefab);
            m_currComic = comicobj.GetComponent<ComicUI>();
            m_currComic.Init();

            prefab = null;
        }

        //Action something after comic end
        m_endOfComicScene = endOfComicCallback;
    }

    public void UnlockComic(COMIC_TYPE type)
    {
        if (!m_unlockComic.Contains(type))
        {
            m_unlockComic.Add(type);
        }
    }

    public void DeactivateComic()
    {
        MainCameraSystem.SetActiveMainCam(true);

        Destroy(m_currComic.gameObject);
        m_currComic = null;

        if (m_endOfComicScene != null)
        {
            // The field is cleared before the callback runs, so a callback that starts another
            // comic keeps the new comic's callback instead of having it wiped.
            var endOfComic = m_endOfComicScene;
            m_endOfComicScene = null;
            endOfComic();
        }
    }

    //-----------------------------------------------------------------------------------
    //Save related
    //----------------------------------------------------------------------------------

    public bool IsUnlock(COMIC_TYPE type)
    {
        return m_unlockComic.Contains(type);
    }

    //----------------------------------------------------------------------------------
    //Sequential comics
    //---------------------------------------------------------------------------------

    public void PlaySeqComic(COMIC_TYPE startComic, COMIC_TYPE upTillComic, bool saveAsUnlock, Callback endOfSeqComicScene = null)
    {
        m_endOfSeqComicScene = endOfSeqComicScene;

        StartCoroutine(PlaySeqComicRoutine(startComic, upTillComic, saveAsUnlock));
    }

    /// <summary>
    /// Steps through the enum's integer values from start to end, inclusive. For example, start 2
    /// and end 4 plays 2, 3 and 4. Each comic's callback only sets a flag, and the routine checks
    /// that flag once per frame. The loop ends only when the counter equals lastId, so startComic
    /// must not come after upTillComic.
    /// </summary>
    private IEnumerator PlaySeqComicRoutine(COMIC_TYPE startComic, COMIC_TYPE upTillComic, bool saveAsUnlock = false)
    {
        var firstid = (int) startComic;
        var lastId = (int) upTillComic;

        while (true)
        {
            var comicDone = false;

            //spawn comic
            SpawnComic((COMIC_TYPE) firstid, () => { comicDone = true; });

            //save as unlocked if necessary
            if (saveAsUnlock)
            {
                UnlockComic((COMIC_TYPE) firstid);
            }

            //wait
            while (!comicDone)
            {
                yield return null;
            }

            //check current id to last id
            if (firstid == lastId)
            {
                break;
            }

            firstid++;
        }

        // The sequence callback is read from the field when the last comic ends, so a later
        // PlaySeqComic call would replace it.
        if (m_endOfSeqComicScene != null)
        {
            m_endOfSeqComicScene();
        }
    }

    public void LoadDefaultData()
    {
        m_unlockComic.Add(COMIC_TYPE.Comic1);
    }

    public string GetSaveGameData()
    {
        var data = new ComicManagerSave();
        for (int i = 0; i < m_unlockComic.Count; i++)
        {
            data.m_unlockComic.Add(m_unlockComic[i]);
        }

        return JsonConvert.SerializeObject(data);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var data = JsonConvert.DeserializeObject<ComicManagerSave>(dataString);
        // Loaded entries are added to what the list already holds, without a duplicate check.
        for (int i = 0; i < data.m_unlockComic.Count; i++)
        {
            m_unlockComic.Add(data.m_unlockComic[i]);
        }
    }
}
