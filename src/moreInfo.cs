/*
 * Keeps a local copy of a game catalog and its images in step with a server. Awake publishes the
 * singleton; Start creates the logo and bg folders under persistentDataPath, adds the platform
 * suffix to the request and remote folder paths, and starts GetMoreInfo. If the first entry's
 * Version differs from the one saved in PlayerPrefs, GetMoreInfo starts two image downloads per
 * entry; otherwise it sets isFinishUpdate at once. Each saved image raises a counter, and once
 * both counters equal the entry count, CheckDownloadFinished stores the version and writes the
 * JSON to the file moreController reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.IO;

public class moreInfo : MonoBehaviour {

    public static moreInfo instance;

    /// <summary>
    /// Remote folder names, which get the platform suffix in Start; local save folders are the
    /// separate static fields below.
    /// </summary>
    string logopath= "/MoreImage/logo";
    string bgpath = "/MoreImage/bg";
    string txtUrl = "http://apps.example/MoreGame/test2.php?platform=";

    string jsonStr = string.Empty;

    static string localTxTpath = "/more.txt";
    private static string savelogoPath= "/MoreImage/logo";
    private static string savebgPath = "/MoreImage/bg";

    private static string TexUrl = "http://apps.example/MoreGame";

    string VersionStr = string.Empty;

    /// <summary>
    /// Read by moreController.Start to decide whether the local JSON file can be used.
    /// </summary>
    public bool isFinishUpdate;

    /// <summary>
    /// totalTexNum is the number of entries; bgTexNum and logoTexNum count images actually written
    /// to disk.
    /// </summary>
    int totalTexNum;
    int bgTexNum;
    int logoTexNum;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {

        if (!Directory.Exists(Application.persistentDataPath + savelogoPath))
        {
            //如果不存在 就创建 file文件夹
            Directory.CreateDirectory(Application.persistentDataPath + savelogoPath);
        }
        if (!Directory.Exists(Application.persistentDataPath + savebgPath))
        {
            //如果不存在 就创建 file文件夹
            Directory.CreateDirectory(Application.persistentDataPath + savebgPath);
        }

        txtUrl += "googleplay";
        logopath += "_googleplay";
        bgpath += "_googleplay";
        localTxTpath = "/more_googleplay.txt";

        StartCoroutine(GetMoreInfo());

    }

    IEnumerator GetMoreInfo()
    {
        WWW www = new WWW(txtUrl);
        Debug.Log(txtUrl);
        yield return www;
        if (www.isDone)
        {
            byte[] b = www.bytes;
            jsonStr = System.Text.Encoding.UTF8.GetString(b);

            Debug.Log(jsonStr);
 
            if (www.error != null && www.error.Length > 0)
            {
                Debug.Log(www.error);
            }
            else
            {
                // Only a body starting with '{' or '[' is parsed. Anything else leaves
                // isFinishUpdate false and saves nothing.
                if (jsonStr.Length > 0 && (jsonStr[0] == '{' || jsonStr[0] == '['))
                {
                    JsonData jsonDataMain = JsonMapper.ToObject(jsonStr.Trim());
                    //数据库中应用的总数量
                    totalTexNum = jsonDataMain.Count;

                    // The version comes from the first entry alone.
                    VersionStr = jsonDataMain[0]["Version"].ToString();

                    // GetString returns an empty string when the key is absent, so a first run
                    // downloads everything.
                    if (VersionStr != PlayerPrefs.GetString("MoreVersion"))
                    {
                        for (int i = 0; i < jsonDataMain.Count; i++)
                        {

                            StartCoroutine(SaveLogotoLocalPath(jsonDataMain[i]["mainID"].ToString()));
                            StartCoroutine(SaveBgtoLocalPath(jsonDataMain[i]["mainID"].ToString()));
                        }

                    }else
                    {
                        isFinishUpdate = true;
                    }



                }

            }

        }
    }


    //保存Icon
    IEnumerator SaveLogotoLocalPath(string texname)
    {
        string savePath = Application.persistentDataPath + savelogoPath + "/" + texname + ".png";
        // Entries whose mainID resolves outside the logo folder, for example one containing "../",
        // are skipped without downloading.
        if (!IsInsideFolder(Application.persistentDataPath + savelogoPath, savePath))
        {
            yield break;
        }
        WWW www = new WWW(TexUrl + logopath + "/" + texname + ".png");
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length <= 0)
            {
                // The file is written only when there is no Content-Length header or it matches
                // the received byte count. A failed or mismatched image leaves its counter short,
                // so the version is not saved and a later launch downloads again.
                if (!www.responseHeaders.ContainsKey("CONTENT-LENGTH") || www.responseHeaders["CONTENT-LENGTH"] == (www.bytes.Length.ToString()))
                {
                    File.WriteAllBytes(savePath, www.bytes);
                    logoTexNum++;
                    CheckDownloadFinished();
                }

            }

        }
    }

    IEnumerator SaveBgtoLocalPath(string texname)
    {
        string savePath = Application.persistentDataPath + savebgPath + "/" + texname + ".png";
        if (!IsInsideFolder(Application.persistentDataPath + savebgPath, savePath))
        {
            yield break;
        }

        WWW www = new WWW(TexUrl + bgpath + "/" + texname + ".png");
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length <= 0)
            {
                if (!www.responseHeaders.ContainsKey("CONTENT-LENGTH") || www.responseHeaders["CONTENT-LENGTH"] == (www.bytes.Length.ToString()))
                {
                    File.WriteAllBytes(savePath, www.bytes);
                    bgTexNum++;
                    CheckDownloadFinished();
                }

            }

        }
    }

    /// <summary>
    /// Both paths are normalized, and the root gets one trailing separator so that a sibling such
    /// as "logo2" does not pass as inside "logo". The prefix match uses ordinal comparison.
    /// </summary>
    private static bool IsInsideFolder(string folder, string filePath)
    {
        string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(filePath).StartsWith(root, System.StringComparison.Ordinal);
    }

    void CheckDownloadFinished()
    {
        // With 3 entries, this completes after 6 successful saves, on whichever download finishes
        // last. The coroutines run on the main thread, so the counters do not race.
        if (bgTexNum == logoTexNum && bgTexNum == totalTexNum)
        {
            Debug.Log("DownLoadFinfished------------");
            isFinishUpdate = true;
            PlayerPrefs.SetString("MoreVersion", VersionStr);
            // CreateText replaces any earlier file with the JSON from this download.
            StreamWriter streamWriter = new FileInfo(Application.persistentDataPath + localTxTpath).CreateText();

            streamWriter.Write(jsonStr);
            streamWriter.Close();
            streamWriter.Dispose();
        }
    }

}
