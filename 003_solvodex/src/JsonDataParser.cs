/*
 * Unpacks server replies shaped as a JSON object with a header and a body, and accepts a reply
 * only when header.retStatus prints as "200". GetJsonDataBody and GetJsonDataDictionary each parse
 * the text themselves. GetJsonDataHeader builds on GetJsonDataDictionary, and the video and
 * account lookups build on the body and header helpers. A rejected status or a missing header
 * gives null or false instead of data.
 */
using UnityEngine;
using System.Collections.Generic;

public class JsonDataParser
{
    /// <summary>
    /// Returns the body only for an accepted reply; a body that is not a JSON object comes back
    /// null, the same as a rejected reply.
    /// </summary>
    public static Dictionary<string, object> GetJsonDataBody(string jsonData)
    {
        Dictionary<string, object> dicBody = null;
        Dictionary<string, object> dicRoot = MiniJSON.Json.Deserialize(jsonData) as Dictionary<string, object>;
        if (dicRoot != null && dicRoot.ContainsKey("header"))
        {
            var dicHeader = dicRoot["header"] as System.Collections.Generic.Dictionary<string, object>;
            // The status is compared as text, so both the number 200 and the string "200" pass,
            // because either prints as "200".
            if (dicHeader.ContainsKey("retStatus") && dicHeader["retStatus"].ToString() == "200")
            {
                if (dicRoot.ContainsKey("body"))
                {
                    dicBody = dicRoot["body"] as System.Collections.Generic.Dictionary<string, object>;
                    return dicBody;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Applies the same acceptance test as GetJsonDataBody but returns the whole root, so callers
    /// can read the header and the body together; null or empty text returns null before any
    /// parsing.
    /// </summary>
    public static Dictionary<string, object> GetJsonDataDictionary(string jsonData)
    {
        if (string.IsNullOrEmpty(jsonData))
        {
            return null;
        }
        var dicJson = MiniJSON.Json.Deserialize(jsonData) as System.Collections.Generic.Dictionary<string, object>;
        if(dicJson != null)
        {
            if(dicJson.ContainsKey("header"))
            {
                var dicHeader = dicJson["header"] as System.Collections.Generic.Dictionary<string, object>;
                if (dicHeader.ContainsKey("retStatus") && dicHeader["retStatus"].ToString() == "200")
                {
                    return dicJson;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Parses through GetJsonDataDictionary, so a header comes back only when its status is "200".
    /// </summary>
    public static Dictionary<string, object> GetJsonDataHeader(string jsonData)
    {
        var dicJson = GetJsonDataDictionary(jsonData);
        Dictionary<string, object> dicHeader = null;
        if(dicJson != null)
        {
            if(dicJson.ContainsKey("header"))
            {
                dicHeader = dicJson["header"] as System.Collections.Generic.Dictionary<string, object>;
            }
        }

        return dicHeader;
    } 


    /// <summary>
    /// Fills videoInfo's HD and SD sources from the first entry of playurl.hd and playurl.sd; a
    /// missing key leaves that field as it was. Returns true whenever playurl is an object, even
    /// when neither key is present.
    /// </summary>
    public static bool GetVideoPlayUrl(string jsonData, VideoInfo videoInfo)
    {
        var dicBody = GetJsonDataBody(jsonData);
        if (dicBody == null || !dicBody.ContainsKey("playurl"))
        {
            return false;
        }

        var dicList = dicBody["playurl"] as Dictionary<string, object>;
        if(dicList !=null)
        {
            if(dicList.ContainsKey("hd"))
            {
                var strList = dicList["hd"] as List<object>;
                videoInfo.szHDSource = strList[0].ToString();
            }
            if(dicList.ContainsKey("sd"))
            {
                var strList = dicList["sd"] as List<object>;
                videoInfo.szSDSource = strList[0].ToString();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// True when SNNumber equals one of the entries in the accepted header's sn list; entries are
    /// compared by ToString, so a numeric entry 12345 matches "12345".
    /// </summary>
    public static bool GetAccountVipInfo(string jsonData, string SNNumber)
    {
        var dicHeader = GetJsonDataHeader(jsonData);
       
        if (dicHeader != null)
        {
            var listSN = dicHeader["sn"] as List<object>;

            foreach(object sn in listSN)
            {
                if(sn.ToString() == SNNumber)
                {
                    return true;
                }
            }
        }

        return false;
    }

}
