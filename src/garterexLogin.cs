/*
 * Gate that fetches a small JSON document from a fixed server, then either lets the player through
 * or shows a message. StartLogin resets Finished and runs LoginRoutine. The routine retries the
 * request every 1.5 seconds on any network error, HTTP error or non-200 status, then shows biv or
 * biw depending on biu. Finished becomes true only when biu is true and Space is pressed, so
 * callers poll it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class garterexLogin : MonoBehaviour
{
	public static garterexLogin Instance
	{
		get
		{
			return garterexLogin.instance;
		}
	}

	public bool Finished
	{
		get
		{
			return this.finished;
		}
	}

	private void Awake()
	{
		garterexLogin.instance = this;
	}

	private void Update()
	{
		// F1 opens a fixed store page in the system browser at any time.
		if (Input.GetKeyDown(KeyCode.F1))
		{
			Application.OpenURL("https://store.steampowered.com/app/STEAM_APP_ID/");
		}
	}

	public void StartLogin(TextMesh textMesh)
	{
		this.finished = false;
		base.StartCoroutine(this.LoginRoutine(textMesh));
	}

	private IEnumerator LoginRoutine(TextMesh textMesh)
	{
		garterexLogin.SimpleServerData data;
		for (;;)
		{
			UnityWebRequest request = UnityWebRequest.Get(garterexLogin.ServerDataUrl);
			UnityWebRequestAsyncOperation operation = request.SendWebRequest();
			textMesh.text = "Sending Request... ";
			while (!operation.isDone)
			{
				yield return null;
			}
			if (request.isNetworkError)
			{
				request.Dispose();
				textMesh.text = "Network Error ";
				yield return new WaitForSeconds(1.5f);
			}
			else if (request.isHttpError)
			{
				textMesh.text = "Http Error " + request.responseCode;
				request.Dispose();
				yield return new WaitForSeconds(1.5f);
			}
			else if (request.responseCode != 200L)
			{
				// A code other than 200 that is not an HTTP error, such as 204, also leads to a
				// retry.
				textMesh.text = "Response Code " + request.responseCode;
				request.Dispose();
				yield return new WaitForSeconds(1.5f);
			}
			else
			{
				data = JsonUtility.FromJson<garterexLogin.SimpleServerData>(request.downloadHandler.text);
				request.Dispose();
				break;
			}
		}
		// With no parsed data the routine yields forever, so Finished stays false.
		if (data == null)
		{
			textMesh.text = "Data Error";
			for (;;)
			{
				yield return null;
			}
		}
		textMesh.text = data.biu ? data.biv : data.biw;
		// When biu is false this loop never exits and the text stays on biw; when biu is true, the
		// first Space press ends it.
		do
		{
			yield return null;
		}
		while (!data.biu || !Input.GetKeyDown(KeyCode.Space));
		this.finished = true;
	}

	[ContextMenu("LogSimpleServerDataJson")]
	private void LogSimpleServerDataJson()
	{
		// Context-menu helper that logs the JSON shape of SimpleServerData filled with default
		// values.
		Debug.Log(JsonUtility.ToJson(new garterexLogin.SimpleServerData(), true));
	}

	private static garterexLogin instance;

	private bool finished;

	private const string ServerDataUrl = "https://config.example/simple-server/alpha_test.json";

	private class SimpleServerData
	{
		public bool biu;

		public string biv;

		public string biw;
	}
}
