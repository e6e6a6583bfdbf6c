/*
 * Player tests cover movement and four-way facing, dodge charges, and shield damage and death.
 * They also cover the charging station's states, weapon aiming, firing, ammo and reloading, and
 * spawning with a saved position restored. Move and Dodge are called directly with built
 * InputAction.CallbackContext values, while keys and the mouse go through the Input helper. Most
 * tests switch off the wave spawner first.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>
    /// Builds a context carrying the given vector; the second argument is true in every call here.
    /// </summary>
    private static InputAction.CallbackContext Action(float x = 0f, float y = 0f) => new InputAction.CallbackContext(new Vector2(x, y), true);
    private static PlayerMovement Movement => Get<PlayerMovement>("Player");
    private static Vector2 Velocity => Get<Rigidbody2D>("Player").linearVelocity;
    /// <summary>
    /// Lists the sprite name of each Image under the parent in hierarchy order, showing which HUD
    /// segments are full or empty.
    /// </summary>
    private static string[] Sprites(string parent) => Find(parent).GetComponentsInChildren<Image>().Select(i => i.sprite.name).ToArray();

    [Fact]
    public void J12_MoveInputBecomesVelocityAndAFourWayFacing()
    {
        StartLevel("EnemyWaveSpawner");
        Animator animator = Get<Animator>("Player");
        Movement.Move(Action(1f, 1f));
        Engine.RunFrame();
        // Input (1, 1) still gives speed 5, so the direction is normalised; facing snaps to one
        // axis, and on a tie, as here, y wins.
        Near(5f, Velocity.magnitude);
        Assert.True(animator.GetBool("Moving"));
        Assert.Equal((0f, 1f), (animator.GetFloat("x"), animator.GetFloat("y")));
        Movement.Move(Action(-1f, 0.2f));
        Engine.RunFrame();
        Assert.Equal((-1f, 0f), (animator.GetFloat("x"), animator.GetFloat("y")));
        Movement.Move(Action());
        Engine.RunFrame();
        // Zero input stops the body and clears Moving, but facing keeps its last value of x = -1.
        Assert.Equal(Vector2.zero, Velocity);
        Assert.False(animator.GetBool("Moving"));
        Assert.Equal(-1f, animator.GetFloat("x"));
    }

    [Fact]
    public void J13_DodgeDashesWhileTheChargeAllowsAndTheChargeComesBack()
    {
        StartLevel("EnemyWaveSpawner");
        Engine.RunFrame();
        Assert.Equal(new[] { "Full", "Full" }, Sprites("DodgeSegments"));
        Movement.Move(Action(1f));
        Movement.Dodge(Action());
        Engine.RunFrame();
        // A dodge raises speed from 5 to 20 and empties one of the two segments.
        Near(20f, Velocity.x);
        Assert.Equal(new[] { "Full", "Empty" }, Sprites("DodgeSegments"));
        Wait(0.25f);
        // After 0.25 s the dash has ended and speed is back to 5.
        Near(5f, Velocity.x);
        Movement.Dodge(Action());
        Engine.RunFrame();
        Assert.Equal(new[] { "Empty", "Empty" }, Sprites("DodgeSegments"));
        Wait(0.25f);
        // With both segments empty, a third dodge leaves speed at 5.
        Movement.Dodge(Action());
        Engine.RunFrame();
        Near(5f, Velocity.x);
        Wait(0.6f);
        // Within the following 0.6 s one charge comes back, not both.
        Assert.Equal(new[] { "Full", "Empty" }, Sprites("DodgeSegments"));
    }

    [Fact]
    public void J14_DamageLowersTheShieldShownInTheHudUntilDeath()
    {
        StartLevel("EnemyWaveSpawner");
        Engine.RunFrame();
        bool died = false;
        System.Action onDeath = () => died = true;
        Player.onPlayerDeath += onDeath;
        // Shield 10 minus 3 gives "7/10", a fill of 0.7 and seven full segments, plus a pooled hit
        // sound.
        Player.TakeDamage(3);
        Assert.Equal("7/10", Text("ShieldText"));
        Near(0.7f, Get<Image>("ShieldFill").fillAmount);
        Assert.Equal(7, Sprites("ShieldSegments").Count(s => s == "Full"));
        Assert.Equal("PlayerHit", Get<AudioSource>("PooledAudioSource(Clone)").clip.name);
        GameObject player = Find("Player");
        // Eight more would take the shield to -1, but the text shows 0/10; the death event fires
        // and the player object is deactivated.
        Player.TakeDamage(8);
        Player.onPlayerDeath -= onDeath;
        Assert.True(died);
        Assert.False(player.activeSelf);
        Assert.Equal("0/10", Text("ShieldText"));
    }

    [Fact]
    public void J15_ChargingStationRefillsTheShieldThenCoolsDown()
    {
        StartLevel("EnemyWaveSpawner");
        Engine.RunFrame();
        Animator station = Get<Animator>("ChargingStation");
        // The station starts idle; with the shield at 5 and the player moved to x = -5, it goes in
        // range and shows the prompt.
        Assert.Equal("SetIdle", station.lastTrigger);
        Player.TakeDamage(5);
        Find("Player").transform.position = new Vector3(-5f, 0f);
        Engine.RunFrame();
        Assert.Equal("SetInRange", station.lastTrigger);
        Assert.NotNull(Find("ChargePrompt"));
        Input.Press(KeyCode.E);
        Engine.RunFrame();
        Assert.Equal("SetCharging", station.lastTrigger);
        Assert.Null(Find("ChargePrompt"));
        // Within 0.6 s of pressing E the shield is full and the station has moved to cooldown.
        Wait(0.6f);
        Assert.True(Player.HasMaxShield());
        Assert.Equal("SetCooldown", station.lastTrigger);
        Player.TakeDamage(5);
        // The cooldown lasts about 3 s; with the shield damaged again and the player still near,
        // the station returns to in range.
        Wait(3.1f);
        Assert.Equal("SetInRange", station.lastTrigger);

        Input.Press(KeyCode.E);
        Engine.RunFrame();
        // Taking damage while charging sends the station straight to cooldown.
        Player.TakeDamage(1);
        Assert.Equal("SetCooldown", station.lastTrigger);
        Wait(3.1f);
        Input.Press(KeyCode.E);
        Engine.RunFrame();
        Assert.Equal("SetCharging", station.lastTrigger);
        // Leaving range while charging also ends in cooldown; with the player away after it, the
        // station goes back to idle.
        Find("Player").transform.position = Vector3.zero;
        Engine.RunFrame();
        Assert.Equal("SetCooldown", station.lastTrigger);
        Wait(3.1f);
        Assert.Equal("SetIdle", station.lastTrigger);
    }

    /// <summary>
    /// With a full shield, pressing E in range leaves the station idle and the prompt hidden.
    /// </summary>
    [Fact]
    public void ChargingStationKeepsItsPromptHiddenForAFullShield()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        Engine.RunFrame();
        Find("Player").transform.position = new Vector3(-5f, 0f);
        Engine.RunFrame();
        Input.Press(KeyCode.E);
        Engine.RunFrame();
        Assert.Null(Find("ChargePrompt"));
        Assert.Equal("SetIdle", Get<Animator>("ChargingStation").lastTrigger);
    }

    [Fact]
    public void J16_WeaponAimsFiresCountsAmmoAndReloads()
    {
        StartLevel("EnemyWaveSpawner");
        // The cursor sits left of the player at the origin, so the weapon turns to 180°, flips its
        // y scale to -1 and sits 0.5 units out toward the cursor.
        Input.mousePosition = new Vector3(-5f, 0f);
        Input.Hold(KeyCode.Mouse0);
        Engine.RunFrame();
        Transform weapon = Find("Weapon").transform;
        Near(180f, weapon.eulerAngles.z);
        Assert.Equal(-1f, weapon.localScale.y);
        Assert.Equal(new Vector3(-0.5f, 0f), weapon.position);
        Assert.Equal("29/30", Text("AmmoText"));
        // Bullets leave toward the cursor at 15 units per second.
        Near(-15f, Get<Rigidbody2D>("PlayerBullet(Clone)").linearVelocity.x);
        Assert.Equal("ShootLaser", Get<AudioSource>("PooledAudioSource(Clone)").clip.name);
        // One shot on the first frame, then five more in 0.5 s (29 to 24), or about ten per
        // second.
        Wait(0.5f);
        Assert.Equal("24/30", Text("AmmoText"));
        Input.Release(KeyCode.Mouse0);
        Input.mousePosition = new Vector3(5f, 0f);
        Input.Press(KeyCode.R);
        Wait(0.75f);
        // At 0.75 s into the reload the circle is about half full, so a full reload takes about
        // 1.5 s; by 1.55 s ammo is 30 again.
        Near(0.5f, Get<Image>("ReloadCircle").fillAmount, 0.05f);
        Wait(0.8f);
        Assert.Equal("30/30", Text("AmmoText"));
        Assert.Equal(1f, weapon.localScale.y);

        Input.Hold(KeyCode.Mouse0);
        // Held fire for 3.1 s spends all 30 rounds at about ten per second; with no R press, a
        // second reload still completes within the next 1.6 s.
        Wait(3.1f);
        Assert.Equal("0/30", Text("AmmoText"));
        Wait(1.6f);
        Assert.Equal(2, Debug.History.Count(line => line == "Reload complete."));
    }

    [Fact]
    public void J17_J18_PlayerSpawnsOnThePointAndTheSavedPositionComesBack()
    {
        Scenes.Start();
        SceneManager.LoadScene("Level");
        // The spawn point moves before the first frame, so the player appears at the new spot.
        Find("PlayerSpawnPoint").transform.position = new Vector3(2f, -1f);
        Engine.RunFrame();
        Assert.Equal(new Vector3(2f, -1f), Find("Player").transform.position);
        // That spawn also writes saveData.json into this test's data folder, with x at 2.
        string file = Path.Combine(DataPath, "saveData.json");
        Assert.Contains("\"x\":2", File.ReadAllText(file));

        Find("Player").transform.position = new Vector3(3f, 4f);
        // After SaveGame, reloading the level places the player at the saved (3, 4) instead of at
        // the spawn point.
        Find("SaveController").SendMessage("SaveGame");
        SceneManager.LoadScene("Level");
        Engine.RunFrame();
        Assert.Equal(new Vector3(3f, 4f), Find("Player").transform.position);
    }
}
