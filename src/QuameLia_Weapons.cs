/*
 * Requests the weapon list with no parameters; the result goes into the supplied response object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuameLia_Weapons : QuameLia_AbstractService {

    public IEnumerator GetWeapons(QuameLia_Response r)
    {
        yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "quamelia_getweapons", new Dictionary<string, string>(), r));
    }
}
