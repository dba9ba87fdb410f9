using UnityEngine;

public class Accord : MonoBehaviour
{

    private void Awake()
    {
        // Unity keeps this object across scene loads only while it sits at the scene root.
        DontDestroyOnLoad(this);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
