/*
 * Merges an update payload into a cached list object keyed by element id. Keys named in
 * voidElements are removed first. The elements are then either copied in wholesale, replacing the
 * object, or assigned key by key into it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ws_common : MonoBehaviour {
    public static Ws_common wscommon;
    void Awake()
    {
        wscommon = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Removals change originListItem in place, but the replace branch returns a new copy, so
    /// callers must use the return value. For example, with 3 cached keys and a payload of 2
    /// elements whose totalSize is 10, the elements are merged in; if totalSize were 2, the cache
    /// would be replaced.
    /// </summary>
    public JSONObject dataSetOriginListItem(JSONObject originListItem, JSONObject payload)
    {
        if (payload.HasField("voidElements"))
        {
            for (int i = payload["voidElements"].Count - 1; i >= 0; i--)
            {
                string key = Format.ToString(payload["voidElements"][i]);

                if (originListItem.HasField(key))
                {
                    originListItem.RemoveField(key);
                }
            }
        }
        if (payload.HasField("elements"))
        {

            int originElementCount = originListItem.Count;
            int tableElementCount = payload["elements"].Count;

            // The cached count is taken after the removals above, so a payload that voids every
            // cached key triggers a full replacement.
            if (originElementCount == 0 || tableElementCount == Format.ToInt(payload["totalSize"]))
            {
                originListItem = payload["elements"].Copy();
            }
            else
            {
                for (int i = 0; i < payload["elements"].Count; i++)
                {
                    string key = payload["elements"].keys[i];
                    originListItem[key] = payload["elements"].list[i];
                }
            }
        }


        return originListItem;
    }
}
