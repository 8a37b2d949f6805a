/*
 * Reads debug settings from a JSON config file on the device's sdcard and exposes a URL prefix
 * from it. A single shared instance is created on first access.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Text;

public class SolvodexSysCfg
{
    private bool InitialSucceed=false;
    private string urlPrefix = string.Empty;

    public SolvodexSysCfg()
    {
        
    }
    public static SolvodexSysCfg _instance = null;
    public static SolvodexSysCfg Instance()
    {
        if (_instance == null)
        {
            _instance = new SolvodexSysCfg();
            // Init's result is ignored, so a missing file just leaves the prefix empty.
            _instance.Init();
        }
        return _instance;
    }
    public bool Init()
    {
        
        if(!File.Exists( "/sdcard/config/SolvodexSys.cfg")){

            return false;
        }
      
        FileStream fs1 = new FileStream( "/sdcard/config/SolvodexSys.cfg", FileMode.Open);
        byte[] strByte = new byte[fs1.Length];

        fs1.Read(strByte, 0, strByte.Length);
        // Encoding.Default uses the platform's default encoding, so the file's text must match it.
        string temp = (Encoding.Default.GetString(strByte));

        var ht = MiniJSON.Json.Deserialize(temp) as Dictionary<string, object>;
        if(ht.ContainsKey("debug")){
            Debug.Log("Has Debug");
            var debug = ht["debug"] as Dictionary<string, object>;
            if(debug.ContainsKey("urlprefix")){
                this.urlPrefix = debug["urlprefix"] as string;
                // Example: a urlprefix of "test" becomes "test.". Only this path sets
                // InitialSucceed.
                this.urlPrefix += "."; 
                Debug.Log("urlPrefix Is "+this.urlPrefix);
                this.InitialSucceed=true;
            }else{
                Debug.Log("Can not Find UrlPrefix");
            }
        }else{
            
            Debug.Log("No Debug");
        }

        Debug.Log("CFG IS"+temp);
        // Returns true whenever the file exists, even if no prefix was found.
        return true;

    }

    public string GetUrlPrefix(){
      
        if(this.InitialSucceed)
        return this.urlPrefix;

        return string.Empty;

    }
}
