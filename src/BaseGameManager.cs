using UnityEngine;

/// <summary>
/// Для создания нового менеджера:
/// 1) Создать скрипт, унаследовать его от BaseGameManager;
/// 2) Создать префаб с тем же именем, что и класс менеджера;
/// 3) Создать в префаб скрипт менеджера, после компиляции перетащить его 
/// </summary>
/// <typeparam name="T"></typeparam>
public class BaseGameManager<T> : MonoBehaviour where T : BaseGameManager<T>
{
	static private T s_instance = null;

	/// <summary>
	/// Lazily creates the manager from a Resources prefab named exactly like the type. If the
	/// prefab or its component is missing, this logs an error, returns null, and retries on the
	/// next call.
	/// </summary>
	static public T GetInstance()
	{
		if (s_instance == null)
		{
			string sPrefabName = typeof(T).Name;
			GameObject prefab = Resources.Load(sPrefabName) as GameObject;

			if ((prefab == null) || (prefab.GetComponent<T>() == null))
			{
				Debug.LogError("Prefab for game manager " + sPrefabName + " is not found");
			}
			else
			{
				//Создаём родителя для менеджеров, чтобы не мусорил в корневом каталоге
				GameObject goManagers = GameObject.Find("GameManagers");
				// All managers share one parent kept across scene loads, so they survive scene
				// changes with it.
				if (goManagers == null)
				{
					goManagers = new GameObject("GameManagers");
					DontDestroyOnLoad(goManagers);
				}
				//Создаём префаб менеджера и сразу делаем его дочерним
				GameObject goGameManager = (GameObject)Instantiate(prefab);
				// As a child of the persistent parent, the instance is not destroyed on scene load
				// either.
				goGameManager.transform.parent = goManagers.transform;

				s_instance = goGameManager.GetComponent<T>();
			}
		}

		return s_instance;
	}

}
