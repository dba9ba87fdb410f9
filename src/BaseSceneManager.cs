/*
 * Instance finds the first T in the scene and caches it; if none exists, it returns null and
 * searches again on the next access.
 */
using UnityEngine;

public class BaseSceneManager<T> : MonoBehaviour where T : BaseSceneManager<T>
{
	private static T s_instance = null;
	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				// Либо уже есть в сцене
				s_instance = GameObject.FindObjectOfType<T>();
			}
			return s_instance;
		}
	}
}
