/*
 * Exposes the id the server assigned to the saved arena.
 */
using UnityEngine;

public class QuameLia_SaveArenaResponse : QuameLia_ReasonResponse
{
    public string arena_id
    {
        get
        {
            return contentJson["arena_id"].str;
        }
    }
}
