/*
 * Parses the reply's "arena" field into a CustomArenaInfo on first read and caches it.
 */
using UnityEngine;

public class QuameLia_ArenaResponse : QuameLia_ReasonResponse
{
    private CustomArenaInfo _arena = null;
    public CustomArenaInfo arena
    {
        get
        {
            if (_arena == null)
            {
                _arena = new CustomArenaInfo(contentJson["arena"]);
            }

            return _arena;
        }
    }
}
