/*
 * Gives each subclass a static Instance set to its most recently awakened object.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T :MonoBehaviour
{
	private static T m_instance;
	public static T Instance{
		get{
			return m_instance;
		}
	}
	protected virtual void Awake(){
		m_instance=this as T;
	}
}
