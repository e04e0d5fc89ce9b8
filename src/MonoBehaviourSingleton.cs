using UnityEngine;

/// <summary>
/// Base of the managers the scene holds once. Instance is the one that woke last; asked for
/// before any woke, it is looked up in the scene, or made on a new game object.
/// </summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
			}
			if (instance == null)
			{
				instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return instance;
		}
	}

	public virtual void Awake()
	{
		instance = (T)this;
	}
}
