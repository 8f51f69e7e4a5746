using UnityEngine;

/// <summary>
/// Has no behaviour; only the empty Unity callbacks.
/// </summary>
public class ResourceManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
