/*
 * An enemy explodes exactly once, either when damage kills it or when it collides while rushing.
 * It then reports the defeat to the wave spawner and deactivates. OnEnable clears the exploded
 * flag so a reused instance can explode again.
 */
using UnityEngine;

public class WeirdoEnemy : Enemy
{
    public MitosisExplosion MitosisExplosion => attackRadius as MitosisExplosion;

    private bool hasExploded = false;

    public override void OnEnable()
    {
        base.OnEnable();
        hasExploded = false;
    }

    public override void TakeDamage(int damage)
    {
        // Damage is ignored once the enemy is dead, so a second death is never triggered.
        if (health <= 0) return;

        health -= damage;

        if (health <= 0)
        {
            DieAndExplode(isDeathRattle: true);
        }
        else
        {
            AudioManager.PlaySFX(fleshyEnemyHit, gameObject.transform.position);
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (currentState != EnemyState.Rushing || hasExploded)
            return;

        DieAndExplode(isDeathRattle: false);
    }

    private void DieAndExplode(bool isDeathRattle)
    {
        // The guard stops a collision and a lethal hit in the same frame from reporting two
        // defeats to the spawner.
        if (hasExploded) return;
        hasExploded = true;

        if (isDeathRattle)
        {
            AudioManager.PlaySFX(fleshyEnemyDeath, gameObject.transform.position);
        }

        MitosisExplosion?.Explode();
        EnemyWaveSpawner.instance.OnEnemyDefeated();
        gameObject.SetActive(false);
    }
}
