/*
 * Pooled object variant whose disable handling deactivates the object instead of returning it to a
 * pool.
 */
using UnityEngine;
public class AutoDestroyPoolableObject : PoolableObject
{
    private const string disableMethodName = "Disable";
    public virtual void onEnable()
    {
        CancelInvoke(disableMethodName);
    }
    public override void OnDisable()
    {       
        gameObject.SetActive(false);
    }    
}
