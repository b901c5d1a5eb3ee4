/*
 * Startup scene that sets the app and screen options, shows a random background and checks for a
 * newer client before moving to IntroScene. getVersions reads a bundled skin JSON for the local
 * version and the server host. It then requests the server copy of mobile-skin.json. The response
 * callback stores the remote version and the Android package URL, then calls checkNewVersion.
 * checkNewVersion either offers the download or loads IntroScene. A failed request goes straight
 * to IntroScene.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.ComponentModel;
using BestHTTP;
using Random = UnityEngine.Random;

public class LiveUpdate : MonoBehaviour
{
	public Text downloadStatusTxt;
    public Text verTxt;
    public Sprite[] sprites;
    public Image backGroundImage;
	float rotateSpeed = 200f;
    
    JSONObject skinInfo;
    /// <summary>
    /// oldVersion comes from the bundled file. newVersion and downloadURL come from the server
    /// response, and checkNewVersion needs both version strings set.
    /// </summary>
    string oldVersion, newVersion, downloadURL;

	void Start()
	{
        UpdateViewWithReferenceResolution();
        // Keeps the app running when unfocused, targets 60 frames per second and stops the screen
        // from sleeping.
        Application.runInBackground = true;
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep; // disable sleep
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;

		getVersions();
		loadRandomBackGroundImages();
    }
    
    void Update()
    {
        // On Android the back key quits the app.
        if (Application.platform == RuntimePlatform.Android)
            if (Input.GetKeyDown(KeyCode.Escape)) 
            { 
                Application.Quit(); 
            }
    }

    void UpdateViewWithReferenceResolution()
    {
        int height = Screen.height;
        int width = Screen.width;
        // Only the width comes from Common; the reference height is always 600.
        int refWidth = Common.getCanvasReferenceWidth();
        GetComponentInParent<CanvasScaler>().referenceResolution = new Vector2(refWidth, 600);
    }

    public void getVersions() {
        WWW reader = new WWW( Path.Combine(Application.streamingAssetsPath + "/local_www/skin-info/mobile-skin.json") );
        // Spins until the local read finishes, so the skin JSON is complete before it is parsed.
        do
        {
            // wait until reader is done
        } while (!reader.isDone);     

		// Single quotes are turned into double quotes so the parser accepts the file. This also
		// changes any apostrophe inside a value.
		string _tmpData = reader.text.Replace ("'", "\"");
		skinInfo = new JSONObject (_tmpData);
        
        oldVersion = Format.ToString(skinInfo["version"]);
        verTxt.text = "Ver. " + oldVersion;
        DateTime _now = DateTime.Now; 
        string _timestamp = _now.ToString("yyyyMMddHHmmss");
        // The timestamp query makes each request URL differ.
        var url = Format.ToString(skinInfo["host"]) + "/updapp/mobile-skin.json?timestamp=" + _timestamp;
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, resp) =>
        {
            // The request counts as success only when there is a response, IsSuccess is true and
            // the status is exactly 200. A successful body without a version field moves to
            // neither checkNewVersion nor IntroScene.
            if (resp != null && resp.IsSuccess && resp.StatusCode == 200)
            {
                JSONObject obj = new JSONObject(resp.DataAsText);
                if (obj.HasField("version") == true) {
                    newVersion = Format.ToString(obj["version"]);
                    downloadURL = Format.ToString(obj["packages"]["android"]["url"]);
                    checkNewVersion();
                }
            }
            else 
            {
                goIntroScene();
            }
        });

        request.SetHeader("Content-Type", "application/json");
        request.Send();
    }

    public void checkNewVersion() {
        // System.Version compares numerically, so "1.2.3" is older than "1.2.10" and the update is
        // offered. A malformed string makes the constructor throw.
        var oldver = new Version(oldVersion);
        var newver = new Version(newVersion);

        if(oldver.CompareTo(newver) < 0) {
            var _msg = "New client version(v" + newVersion + ") is available. Click the OK button to start downloading the new version.";
            // Pressing OK only opens the download URL with a timestamp query. This branch never
            // loads IntroScene.
            CommonUiPopup.popup.openPopUpWithOneButton(_msg, 99, () => { 
                DateTime _now = DateTime.Now; 
                string _timestamp = _now.ToString("yyyyMMddHHmmss");
                Application.OpenURL(downloadURL + "?timestamp=" + _timestamp);
            });
        } else {
            goIntroScene();
        }
    }

    public void goIntroScene() {
        SceneManager.LoadScene("IntroScene");
    }

    /// <summary>
    /// Opens a fixed package URL and quits the app.
    /// </summary>
    public void downloadNewVersion() {
		Application.OpenURL("http://downloads.example/android/android14.apk");
		Application.Quit();
    }

	private void radButton_upgrade_Click()
	{
		try
		{
			// Starts an asynchronous download to persistentDataPath as android.apk, and progress
			// updates go to downloadStatusTxt. Any exception thrown while starting is swallowed.
			using (WebClient webClientDownload = new WebClient())
			{
				string DirectoryToSaveTo = Application.persistentDataPath;
				webClientDownload.DownloadProgressChanged += new DownloadProgressChangedEventHandler(fileDownloader_DownloadProgressChanged);
				webClientDownload.DownloadFileCompleted += new AsyncCompletedEventHandler(fileDownloader_DownloadFileCompleted);

				string nameOfFile = "android.apk";
				webClientDownload.DownloadFileAsync(new Uri("http://downloads.example/android/android14.apk"), DirectoryToSaveTo + @"/" + nameOfFile);
			}
		}
		catch (Exception)
		{
		}
	}
	void fileDownloader_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
	{
	}

	void fileDownloader_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
	{
        downloadStatusTxt.text = e.ProgressPercentage.ToString() + "%";
	}

    void loadRandomBackGroundImages() {
        // The integer Random.Range excludes the upper bound, so the index runs from 0 to Length-1.
        // At least one sprite must be assigned.
        int _randNum = Random.Range(0, sprites.Length);
        backGroundImage.sprite = sprites[_randNum];
    }
        
}
