/*
 * Counts lifeTime seconds down from each enable, then deactivates its own GameObject; enable and
 * disable raise UnityEvents that carry the GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
public class DesObject : MonoBehaviour
{
    [SerializeField]
    public OnEnableEvent onEnable;

    [SerializeField]
    public OnDisableEvent onDisable;

    [System.Serializable]
    public class OnDisableEvent : UnityEvent<GameObject> { }

    [System.Serializable]
    public class OnEnableEvent : UnityEvent<GameObject> { }

    private float life;
    [Space]
    public float lifeTime = -1;
    private void OnEnable()
    {
        life = lifeTime;
        onEnable.Invoke(gameObject);
    }

    private void Update()
    {
        // A lifeTime of exactly -1 never expires, while zero or another negative value deactivates
        // the object on its first Update.
        if (life > 0)
        {
            life -= Time.deltaTime;
        }
        else if (life != -1)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        onDisable.Invoke(gameObject);
    }

}
