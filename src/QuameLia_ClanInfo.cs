using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuameLia_ClanInfo : QuameLia_AbstractService
{
    /// <summary>
    /// The clan id is sent as given; the response is filled for QuameLia_ClanInfoResponse or any other
    /// response type.
    /// </summary>
    public IEnumerator Execute(string clan_id, QuameLia_Response r)
    {
        Dictionary<string, string> requestParameters = new Dictionary<string, string>();

        requestParameters.Add("clan_id", clan_id);

        yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "quamelia_claninfo", requestParameters, r));
    }
}
