/*
 * Checks enemy behaviour inside a running level: pooled spawning, settings restored on enable,
 * damage and death, vision, movement states, melee and ranged attacks, bullets, the mitosis rush
 * and wave spawning. Each test starts a level with StartLevel, naming the spawners it needs, then
 * advances time with Engine.RunFrame and Wait. It reads results back through Find, Text, Field,
 * Playing and Active. Spawn takes enemies from a one-object pool, the way the game's spawners do,
 * and Hold pins an enemy in place so attacks can be tested without it chasing or retargeting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    /// <summary>An enemy handed out by a pool of its Management prefab and warped, as the spawners do.</summary>
    private static Enemy Spawn(string prefab, float x, float y)
    {
        Enemy enemy = (Enemy)ObjectPool.CreateInstance(ResourceManager.Instance.GetObjectPrefab(prefab).GetComponent<Enemy>(), 1, false).GetObject();
        // Warp runs before the agent is enabled, and it clears any path, so the enemy starts at
        // (x, y) standing still.
        enemy.agent.Warp(new Vector3(x, y));
        enemy.agent.enabled = true;
        return enemy;
    }

    private static void Hold(Enemy enemy)
    {
        // With movement and vision off, the enemy neither walks nor picks up new targets, but its
        // attack radius still works.
        enemy.movement.enabled = false;
        enemy.enemyFOV.enabled = false;
    }

    [Fact]
    public void J19_EnemyTakesItsSettingsEachTimeItIsEnabled()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        Enemy spitter = Spawn("Spitter", 5f, 5f);
        Assert.Equal((20, 2f, 0.5f), (spitter.health, spitter.agent.speed, spitter.agent.stoppingDistance));
        Assert.Equal((7f, 1.5f), (spitter.attackRadius.attackCollider.radius, spitter.attackRadius.attackDelay));
        Assert.Equal((5f, 8f), (spitter.enemyFOV.circleRadius, spitter.enemyFOV.alertCircleRadius));
        Assert.Equal(1 << Scenes.PlayerLayer, (int)spitter.enemyFOV.circleTargetMask);
        // These changes are undone by the disable/enable pair: health goes from 1 back to 20 and
        // speed from 9 back to 2.
        spitter.health = 1;
        spitter.agent.speed = 9f;
        spitter.gameObject.SetActive(false);
        spitter.gameObject.SetActive(true);
        Assert.Equal((20, 2f), (spitter.health, spitter.agent.speed));
    }

    [Fact]
    public void J20_EnemyIsHurtThenDiesWithSoundAndParticleBackToItsPool()
    {
        StartLevel("EnemySpawner");
        Enemy slime = Spawn("Slime", 6f, 0f);
        // Ten damage leaves 20 health, so a Slime starts at 30, and the next 20 kills it.
        slime.TakeDamage(10);
        Assert.Equal(20, slime.health);
        Assert.True(Playing("FleshyEnemyHit"));
        // The wave spawner's private enemy counter is read before the kill so the test can check
        // that the death lowers it by exactly one.
        int remaining = Field<int>(EnemyWaveSpawner.instance, "_enemiesRemaining");
        slime.TakeDamage(20);
        Assert.False(slime.gameObject.activeSelf);
        Assert.Equal(remaining - 1, Field<int>(EnemyWaveSpawner.instance, "_enemiesRemaining"));
        Assert.True(Playing("FleshyEnemyDeath"));
        Assert.Equal(new Vector3(6f, 0f), Find("SlimeDeath(Clone)").transform.position);
        // The pool handing back this same Slime shows the dead enemy was returned to it, not
        // destroyed.
        Assert.Same(slime, slime.Parent.GetObject());
    }

    /// <summary>
    /// Records the names passed to each detection hook, so a sighting in the cone can be told apart
    /// from one in the circle.
    /// </summary>
    private class Eyes : FieldOfView2D
    {
        public readonly List<string> cone = new List<string>(), circle = new List<string>();
        protected override void OnObjectDetectedInCone(GameObject obj) => cone.Add(obj.name);
        protected override void OnObjectDetectedInCircle(GameObject obj) => circle.Add(obj.name);
    }

    [Fact]
    public void J21_VisionConeAndCircleSeeThePlayerAndAlertTheEnemy()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        Eyes eyes = new GameObject("Eyes").AddComponent<Eyes>();
        // Before turning, the player must be inside the cone but outside the default circle.
        eyes.transform.position = new Vector3(-3f, 0f);
        eyes.coneTargetMask = eyes.circleTargetMask = 1 << Scenes.PlayerLayer;
        Engine.RunFrame();
        Assert.Contains("Player", eyes.cone);
        Assert.Empty(eyes.circle);
        eyes.cone.Clear();
        // Turning 180 degrees points the cone away from the player, and widening the circle to 4
        // brings the player into the circle instead.
        eyes.transform.eulerAngles = new Vector3(0f, 0f, 180f);
        eyes.circleRadius = 4f;
        Engine.RunFrame();
        Assert.Empty(eyes.cone);
        Assert.Contains("Player", eyes.circle);

        Enemy slime = Spawn("Slime", 0f, 6f);
        // At (0, 6) the Slime has no target after 0.1 seconds. With the player moved to (0, 2), 4
        // units away, one frame is enough for it to target the player, and its circle radius then
        // reads 8.
        Wait(0.1f);
        Assert.Null(slime.movement.target);
        Find("Player").transform.position = new Vector3(0f, 2f);
        Engine.RunFrame();
        Assert.Same(Find("Player"), slime.movement.target);
        Assert.Equal(8f, slime.enemyFOV.circleRadius);
    }

    [Fact]
    public void J22_EnemyChasesOrKeepsItsOrbitAndIdlesWithoutATarget()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        Enemy spitter = Spawn("Spitter", 8f, 0f);
        // Attack and vision are switched off so that only SetTarget decides whether the Spitter
        // has a target.
        spitter.attackRadius.gameObject.SetActive(false);
        spitter.enemyFOV.enabled = false;
        Engine.RunFrame();
        Assert.Equal(EnemyState.Idle, spitter.currentState);
        spitter.movement.SetTarget(Find("Player"));
        Engine.RunFrame();
        Assert.Equal(EnemyState.Kiting, spitter.currentState);
        // Given a target, the Spitter kites instead of closing in. From (8, 0) its destination
        // becomes (5, 0).
        Assert.Equal(new Vector3(5f, 0f), spitter.agent.destination);
        Engine.RunFrame();
        Animator animator = spitter.GetComponent<Animator>();
        Assert.True(animator.GetBool("IsMoving"));
        // The animator faces (-1, 0), the direction from (8, 0) toward (5, 0).
        Assert.Equal((-1f, 0f), (animator.GetFloat("x"), animator.GetFloat("y")));

        // Each case moves the Spitter and checks the destination one frame later: (2, 0) leads to
        // (4, 0), and (0, 5) leads to (1, 5).
        foreach (var (x, y, expected) in new[] { (2f, 0f, new Vector3(4f, 0f)), (0f, 5f, new Vector3(1f, 5f)) })
        {
            spitter.transform.position = new Vector3(x, y);
            Engine.RunFrame();
            Assert.Equal(expected, spitter.agent.destination);
        }

        // Once forced into Chasing, the Spitter heads for the origin itself. At 0.3 units off,
        // inside its 0.5 stopping distance, it holds no path, and clearing the target returns it
        // to Idle.
        spitter.currentState = EnemyState.Chasing;
        spitter.transform.position = new Vector3(8f, 0f);
        Engine.RunFrame();
        Assert.Equal(Vector3.zero, spitter.agent.destination);
        spitter.transform.position = new Vector3(0.3f, 0f);
        Engine.RunFrame();
        Assert.False(spitter.agent.hasPath);
        spitter.movement.SetTarget(null);
        Engine.RunFrame();
        Assert.Equal(EnemyState.Idle, spitter.currentState);
    }

    [Fact]
    public void J23_SlimeSpinsFasterCloseToItsTarget()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        Enemy slime = Spawn("Slime", 8f, 0f);
        Animator animator = slime.GetComponent<Animator>();
        slime.movement.SetTarget(Find("Player"));
        // At 8 units the Slime moves at 2.5 without spinning. At 3 units it spins, fires StartSpin
        // and speeds up to 3.75, which is 1.5 times as fast. Back at 8 units it fires StopSpin and
        // drops to 2.5 again.
        Engine.RunFrame();
        Assert.Equal((2.5f, false), (slime.agent.speed, animator.GetBool("Spinning")));
        slime.transform.position = new Vector3(3f, 0f);
        Engine.RunFrame();
        Assert.Equal((3.75f, true, "StartSpin"), (slime.agent.speed, animator.GetBool("Spinning"), animator.lastTrigger));
        slime.transform.position = new Vector3(8f, 0f);
        Engine.RunFrame();
        Assert.Equal((2.5f, false, "StopSpin"), (slime.agent.speed, animator.GetBool("Spinning"), animator.lastTrigger));
    }

    [Fact]
    public void J24_MeleeHitsWhatIsInsideEveryDelayAndStopsWhenItLeaves()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        Enemy slime = Spawn("Slime", 1.2f, 0f);
        // The Slime at 1.2 units is held so the player stays inside its attack radius without it
        // walking in.
        Hold(slime);
        Engine.RunFrame();
        // The first frame already costs one shield point (10 to 9), and one more comes within 1.05
        // seconds, which matches a hit about once a second.
        Assert.Equal("9/10", Text("ShieldText"));
        Wait(1.05f);
        Assert.Equal("8/10", Text("ShieldText"));
        // After the player moves to (0, -6) the shield stays at 8, and the private attackCoroutine
        // field is null, so the repeating attack has ended.
        Find("Player").transform.position = new Vector3(0f, -6f);
        Wait(1.5f);
        Assert.Equal("8/10", Text("ShieldText"));
        Assert.Null(Field<Coroutine>(slime.attackRadius, "attackCoroutine"));
    }

    [Fact]
    public void J25_SpitterFiresAPooledBulletThatLeavesAGrowingDamageZone()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        Enemy spitter = Spawn("Spitter", 4f, 0f);
        spitter.movement.SetTarget(Find("Player"));
        // 1.55 seconds covers the Spitter's 1.5 attack delay. It stops its agent and spits a
        // bullet moving at about 8.
        Wait(1.55f);
        Assert.True(spitter.agent.isStopped);
        Assert.True(Playing("SlimeSpitting"));
        Near(8f, Get<Rigidbody2D>("SpitterBullet(Clone)").linearVelocity.magnitude);
        // The Spitter is turned off, but its bullet still lands. A pool is left behind that takes
        // one shield point in the next second and two in the one after (8, 7, 5), then is gone 1.1
        // seconds later without further damage.
        spitter.gameObject.SetActive(false);
        Wait(0.5f);
        Assert.Equal("8/10", Text("ShieldText"));
        Assert.True(Find("AcidPool(Clone)").activeSelf);
        Wait(1f);
        Assert.Equal("7/10", Text("ShieldText"));
        Wait(1f);
        Assert.Equal("5/10", Text("ShieldText"));
        Wait(1.1f);
        Assert.Null(Find("AcidPool(Clone)"));
        Assert.Equal("5/10", Text("ShieldText"));

        // A spare bullet parked far away at (20, 20) is still active after 4.9 seconds and
        // inactive after 5.1, so an idle pooled bullet switches itself off at about 5 seconds.
        PoolableObject unused = ((RangedAttackRadius)spitter.attackRadius).BulletPool.GetObject();
        unused.transform.position = new Vector3(20f, 20f);
        Wait(4.9f);
        Assert.True(unused.gameObject.activeSelf);
        Wait(0.2f);
        Assert.False(unused.gameObject.activeSelf);

        Enemy stopped = Spawn("Spitter", 4f, 0f);
        stopped.movement.SetTarget(Find("Player"));
        Wait(1.55f);
        Assert.True(stopped.agent.isStopped);
        // With the player moved to (-10, 0), this Spitter starts moving again and passes left of x
        // = 3 within 0.5 seconds.
        Find("Player").transform.position = new Vector3(-10f, 0f);
        Wait(0.5f);
        Assert.False(stopped.agent.isStopped);
        Assert.True(stopped.transform.position.x < 3f);

        stopped.gameObject.SetActive(false);
        Enemy hidden = Spawn("Spitter", -6f, 0f);
        hidden.movement.SetTarget(Find("Player"));
        Wait(1.55f);
        Assert.True(Playing("SlimeSpitting"));
        // The Rock is placed halfway between the Spitter at (-6, 0) and the player, and from then
        // on no spit sound plays.
        Find("Rock").transform.position = (hidden.transform.position + Find("Player").transform.position) / 2f;
        Wait(1.55f);
        Assert.False(Playing("SlimeSpitting"));
    }

    [Fact]
    public void DamageZoneStopsHurtingWhatLeavesIt()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        Enemy spitter = Spawn("Spitter", 8f, 8f);
        PoolableObject zone = ((RangedAttackRadius)spitter.attackRadius).DamageZonePool.GetObject();
        // A zone at (0.5, 0) takes one shield point within 1.05 seconds. After the player moves to
        // (0, -5), the shield stays at 9.
        zone.transform.position = new Vector3(0.5f, 0f);
        Wait(1.05f);
        Assert.Equal("9/10", Text("ShieldText"));
        Find("Player").transform.position = new Vector3(0f, -5f);
        Wait(1f);
        Assert.Equal("9/10", Text("ShieldText"));
    }

    [Fact]
    public void J26_BulletsHurtDamageablesBounceOffOtherThingsAndStopAtNoBounceTags()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        GameObject prefab = ResourceManager.Instance.GetBulletPrefab("PlayerBullet");
        // Fired upward from (3, 1) at 15, the first bullet is travelling at -15 in y after 0.1
        // seconds, rotated to 270 degrees, with LaserBounce playing, so it bounced back.
        BulletManager.RequestBullet(prefab, new Vector3(3f, 1f), Quaternion.identity, new Vector2(0f, 15f));
        Transform bullets = Find("PlayerBullet Pool").transform;
        Wait(0.1f);
        Near(-15f, bullets.GetChild(0).GetComponent<Rigidbody2D>().linearVelocity.y);
        Near(270f, bullets.GetChild(0).eulerAngles.z);
        Assert.True(Playing("LaserBounce"));

        Enemy slime = Spawn("Slime", 10f, 0f);
        Hold(slime);
        // The second bullet reaches the held Slime at (10, 0), takes 10 of its 30 health and is
        // switched off instead of bouncing.
        BulletManager.RequestBullet(prefab, new Vector3(8f, 0f), Quaternion.identity, new Vector2(15f, 0f));
        Wait(0.1f);
        Assert.Equal(20, slime.health);
        Assert.False(bullets.GetChild(1).gameObject.activeSelf);

        GameObject wall = Scenes.Make("Wall", null, 0f, -8f);
        // Tagging this collider-only wall as Player makes the third bullet stop at it. The count
        // of exactly one LaserBounce shows the wall caused no second bounce sound.
        wall.tag = "Player";
        wall.AddComponent<CircleCollider2D>();
        BulletManager.RequestBullet(prefab, new Vector3(0f, -6f), Quaternion.identity, new Vector2(0f, -15f));
        Wait(0.1f);
        Assert.False(bullets.GetChild(2).gameObject.activeSelf);
        Assert.Equal(1, Active<AudioSource>().Count(a => a.isPlaying && a.clip.name == "LaserBounce"));
    }

    [Fact]
    public void J27_WeirdosMultiplyRushAndExplodeAndTheRushEndsWithTheLevel()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        // A threshold of 2 lets a single Weirdo start the rush once it has split. Within 4.1
        // seconds there are two active copies, and the original is Rushing at 3.75.
        MitosisEnemyManager.Instance.rushThreshold = 2;
        Enemy weirdo = Spawn("Weirdo", 6f, 0f);
        weirdo.movement.SetTarget(Find("Player"));
        Wait(4.1f);
        Assert.True(MitosisEnemyManager.IsRushActive);
        Assert.Equal(2, MitosisEnemyManager.activeEnemies.Count);
        Assert.Equal(EnemyState.Rushing, weirdo.currentState);
        Assert.Equal(3.75f, weirdo.agent.speed);
        // Within 3 more seconds every copy is gone, one has logged damaging one target, and the
        // player's shield is below maximum.
        Wait(3f);
        Assert.Empty(MitosisEnemyManager.activeEnemies);
        Assert.True(Logged("Exploding and damaging 1 targets."));
        Assert.True(Player.GetComponent<Player>().HasMaxShield() == false);

        // Restarting through LevelUI's RestartGame must end the rush, so a new level does not
        // start with it still active.
        Find("LevelUI").SendMessage("RestartGame");
        Engine.RunFrame();
        Assert.False(MitosisEnemyManager.IsRushActive);
    }

    [Fact]
    public void J28_WavesCountDownSpawnAroundThePlayerAndEndInVictory()
    {
        StartLevel("EnemySpawner");
        Wait(0.1f);
        // Wave 1 shows a 3-second countdown, then spawns 2 enemies. None of them lies in the
        // square from -4 to 4 on both axes around the origin.
        Assert.Equal(("Wave 1", "Next wave in: 3s"), (Text("WaveText"), Text("TimerText")));
        Wait(3f);
        Assert.Equal(2, Active<Enemy>().Length);
        Assert.All(Active<Enemy>(), e => Assert.False(new Rect(-4f, -4f, 8f, 8f).Contains(e.transform.position)));
        Assert.Equal("Enemies Left: 2", Text("TimerText"));
        foreach (Enemy e in Active<Enemy>()) e.TakeDamage(100);
        Wait(0.1f);
        // After wave 1 is cleared, wave 2 spawns one enemy after 3.1 seconds. When it dies the
        // text still reads Wave 2, and 2 more appear within a second. Once those die, 3 appear
        // within 0.4 seconds, and clearing them shows the victory texts.
        Assert.Equal("Wave 2", Text("WaveText"));
        Wait(3.1f);
        Assert.Single(Active<Enemy>());
        foreach (Enemy e in Active<Enemy>()) e.TakeDamage(100);
        Wait(0.1f);
        Assert.Equal("Wave 2", Text("WaveText"));
        Wait(1f);
        Assert.Equal(2, Active<Enemy>().Length);
        foreach (Enemy e in Active<Enemy>()) e.TakeDamage(100);
        Wait(0.4f);
        Assert.Equal(3, Active<Enemy>().Length);
        foreach (Enemy e in Active<Enemy>()) e.TakeDamage(100);
        Wait(0.1f);
        Assert.Equal(("All Waves Complete!", "VICTORY!"), (Text("WaveText"), Text("TimerText")));
    }

    [Fact]
    public void J29_SpawnPointSpawnsItsGroupsOnePerDelay()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        GameObject go = new GameObject("TestSpawner");
        // The object stays inactive while the spawner is added and set up, so its spawn point is
        // in place before the component's Awake and OnEnable run on activation.
        go.SetActive(false);
        EnemySpawner spawner = go.AddComponent<EnemySpawner>();
        Enemy slime = ResourceManager.Instance.GetObjectPrefab("Slime").GetComponent<Enemy>();
        spawner.spawnPoints.Add(new SpawnPoint
        {
            spawnTransform = Scenes.Make("Here", null, 9f, 9f).transform,
            enemyGroups = new List<EnemyGroup> { new EnemyGroup { enemyPrefab = slime, numberOfEnemies = 2 } }
        });
        go.SetActive(true);
        Engine.RunFrame();
        // One of the two Slimes appears at (9, 9) on the first frame, and the second has appeared
        // 0.5 seconds later.
        Assert.Equal(new Vector3(9f, 9f), Assert.Single(Active<Enemy>()).transform.position);
        Wait(0.5f);
        Assert.Equal(2, Active<Enemy>().Length);
    }
}
