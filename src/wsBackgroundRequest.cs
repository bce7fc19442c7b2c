using System.Collections;
using UnityEngine;

/// <summary>
/// Launches a HTTP get request in the background from
/// the current game object.
/// </summary>
public class wsBackgroundRequest : MonoBehaviour
{
	public string URL;

	private void Start()
	{
		PerformRequest(URL);
	}

	/// <summary>
	/// Empty URL returns without keeping the object alive, so it stays in the scene.
	/// </summary>
	private void PerformRequest(string url)
	{
		if (string.IsNullOrEmpty(url))
			return;

		//Make sure the object is not getting destroyed on level transition
		//OtherwISe the request might fail
		DontDestroyOnLoad(gameObject);

		StartCoroutine(DoRequest(url));
	}

	/// <summary>
	/// The response is ignored; the extra second passes before the object is disposed and removed.
	/// </summary>
	private IEnumerator DoRequest(string url)
	{
		//Fire and forget about any response
		var w = new WWW(url);
		yield return w;
		//Avoid script failure
		yield return new WaitForSeconds(1);

		w.Dispose();
		Destroy(gameObject);
	}

	/// <summary>
	/// Creates its own object; Start then runs with an empty URL and does nothing, so the request
	/// is made once.
	/// </summary>
	public static wsBackgroundRequest Create(string url)
	{
		var go = new GameObject("BackgroundRequest", typeof(wsBackgroundRequest));
		var r = go.GetComponent<wsBackgroundRequest>();

		r.PerformRequest(url);
		return r;
	}
}
