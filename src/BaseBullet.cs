using UnityEngine;
[RequireComponent(typeof(Rigidbody2D))]
public abstract class BaseBullet : PoolableObject
{
    [Tooltip("The speed at which the bullet travels.")]
    public float speed = 15f;
    
    [Tooltip("The damage the bullet deals on impact.")]
    public int damage = 10;

    [Tooltip("The list of tags that the bullet should NOT bounce off of.")]
    public string[] noBounceTags = { "Enemy", "Player" };

    [SerializeField] private string bulletBounceKey = "LaserBounce";
    
    // Cached Rigidbody2D component for physics manipulation
    public Rigidbody2D rb;

    // Called once when the object is first created.
    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }
    /// <summary>
    /// This Unity message is called automatically by the physics system when this
    /// object's collider starts touching another object's collider.
    /// </summary>
    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.TryGetComponent<IDamageable>(out var damageable))
        {
            damageable.TakeDamage(damage);
            HandleImpact();
        }
        else
        {
            // If it's not a damageable object, we need to check if it's a tag we should bounce off of.
            string hitTag = collision.gameObject.tag;
            foreach (string bounceTag in noBounceTags)
            {
                if (hitTag == bounceTag)
                {
                    HandleImpact(); // Disable immediately
                    return; // Early exit
                }
            }
            AudioManager.PlaySFX(bulletBounceKey, this.gameObject.transform.position);
            UpdateRotation();
        }
    }
    private void UpdateRotation()
    {
        // Calculate the bullet's current angle based on its velocity.
        if (rb != null && rb.linearVelocity != Vector2.zero)
        {
            float angle = Mathf.Atan2(rb.linearVelocity.y, rb.linearVelocity.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
    }

    /// <summary>
    /// A method to define what happens when the bullet hits something.
    /// Can be overridden by derived classes (like EnemyBullet) for special behavior.
    /// </summary>
    protected virtual void HandleImpact()
    {
        Disable();
    }
    
    /// <summary>
    /// Resets the bullet's state before returning it to the pool.
    /// </summary>
    protected virtual void Disable()
    {
        if (rb != null)
        {
            rb.linearVelocity = Vector2.zero;
            rb.angularVelocity = 0f;
        }
        gameObject.SetActive(false);
    }
}
