using UnityEngine;


[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMesh : MonoBehaviour 
{
   /// <summary>
   /// The key value that should be used for the TextMesh 
   /// </summary>
	public string keyValue;
		
	/// <summary>
	/// Text is set once on Awake; a later key or language change needs another LocalizeTextMesh
	/// call.
	/// </summary>
	public void Awake()
	{
		LocalizeTextMesh(keyValue);
	}
	
   public void LocalizeTextMesh(string keyValue)
   {
		if (keyValue == null) { Debug.LogError("Please set the KeyValue that should be used for this TextMesh (" + this.name + ")"); return; }
		TextMesh textMesh = this.gameObject.GetComponent<TextMesh>();
		textMesh.text = Language.Get(keyValue);
	}
}
