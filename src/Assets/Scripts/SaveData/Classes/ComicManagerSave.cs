/*
 * Records which comics are unlocked, as a list of comic types.
 */
using System.Collections.Generic;

public class ComicManagerSave
{
    public List<COMIC_TYPE> m_unlockComic = new List<COMIC_TYPE>();
}
