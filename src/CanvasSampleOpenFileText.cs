/*
 * Clicking the button opens a native file dialog and shows the chosen file's text in the output
 * label, loading it asynchronously through a coroutine.
 */
using SFB;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
{
	public bool Multiselect;
	public Text output;

	public string Title = string.Empty;
	public string FileName = string.Empty;
	public string Directory = string.Empty;
	public string Extension = string.Empty;


	public void OnPointerDown(PointerEventData eventData)
	{
	}

	void Start()
	{
		var button = GetComponent<Button>();
		button.onClick.AddListener(OnClick);
	}

	void OnClick()
	{
		var paths = StandaloneFileBrowser.OpenFilePanel(Title, Directory, Extension, Multiselect);
		if (paths.Length > 0)
		{
			// Only the first path is read, even with Multiselect; it is turned into an absolute
			// file URI because WWW loads by URL.
			StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
		}
	}

	private IEnumerator OutputRoutine(string url)
	{
		var loader = new WWW(url);
		yield return loader;
		output.text = loader.text;
	}
}
