/*
 * Parses the reply's "title" into a ClanInfo the first time title is read. Only title is filled,
 * so id and photoUrl keep their defaults of -1 and empty.
 */
using UnityEngine;

public class QuameLia_ClanInfoResponse : QuameLia_Response
{
    #region Private Variable

    private ClanInfo _clanInfo;    
    #endregion

    #region Public Properties
    public string title
    {
        get
        {
           
            if (_clanInfo == null)
                parseClanInfo();
            
            return _clanInfo.title;
        }
    }

    #endregion

    #region Private Function

    private void parseClanInfo() {
        _clanInfo = new ClanInfo();

        _clanInfo.title = contentJson["title"].str;
    }

    #endregion
}


public class ClanInfo
{
    #region Public Variable
    public int id = -1;
    public string title = "";
    public string photoUrl = "";
    #endregion
}
