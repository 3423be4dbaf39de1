/*
 * A tank that its owning client steers with the Horizontal and Vertical axes and fires with Fire1,
 * reusing the bullets SpawnBullets makes on the server, three per tank. While enabled it listens
 * to Bullet.OnBulletSpawned and keeps the bullets whose owner matches its own. Hits lower health;
 * when health runs out it respawns, and PlayerScoreUI shows the new scores.
 */
using Unity.Netcode;
using Unity.Services.Authentication;
using UnityEngine;

public class TankPlayer : NetworkBehaviour, IHitable
{
    public static Action<TankPlayer> OnNetworkSpawned;

    [SerializeField] private NetworkObject bullet;
    [SerializeField] private float speed = 4;
    [SerializeField] private int maxHealth = 3;

    private int health;
    private Vector3 direction = new Vector3(0, 1);
    private PlayerScore playerScore;
    private List<Bullet> bullets = new List<Bullet>();

    private void OnEnable()
    {
        Bullet.OnBulletSpawned += BulletSpawned;
    }

    private void OnDisable()
    {
        Bullet.OnBulletSpawned -= BulletSpawned;
    }

    private void BulletSpawned(GameObject obj)
    {
        Bullet bullet = obj.GetComponent<Bullet>();
        if (bullet.OwnerClientId == OwnerClientId) bullets.Add(bullet);
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        health = maxHealth;
        playerScore.clientId = OwnerClientId;
        if (IsOwner) playerScore.playerName = AuthenticationService.Instance.PlayerName;
        ShowScore();
        OnNetworkSpawned?.Invoke(this);
    }

    public void SpawnBullets()
    {
        if (!IsServer) return;

        for (int i = 0; i < 3; i++) Instantiate(bullet, transform.position, Quaternion.identity).SpawnWithOwnership(OwnerClientId);
    }

    private void Update()
    {
        if (!IsOwner) return;

        Vector3 input = new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        // Zero input keeps the last direction, so a still tank fires the way it last moved, up at
        // first.
        if (input.x != 0 || input.y != 0) direction = input;
        // At speed 4 and 1/32 s a frame, an axis of 1 moves the tank 0.125 each frame.
        transform.position += input * speed * Time.deltaTime;

        if (!Input.GetButtonDown("Fire1")) return;

        // Only a bullet that is not alive is reused; with all three flying, Fire1 does nothing.
        Bullet bullet = bullets.Find(item => !item.IsAlive.Value);
        if (bullet == null) return;

        bullet.transform.position = transform.position + direction;
        bullet.moveDir = direction;
        bullet.IsAlive.Value = true;
        bullet.ShootBullet();
    }

    public void Hit(int damage)
    {
        health -= damage;
        // With maxHealth 3 and damage 1, the third hit brings health to 0 and respawns the tank
        // with health 3.
        if (health > 0) return;

        health = maxHealth;
        transform.position = FindObjectOfType<Map>().GetNextSpawnPosition();
        playerScore.AddDeath();
        ShowScore();

        TankPlayer shooter = Array.Find(FindObjectsOfType<TankPlayer>(), tank => tank.IsOwner);
        shooter.playerScore.AddKill();
        shooter.ShowScore();
    }

    private void ShowScore()
    {
        GetComponent<PlayerScoreUI>().UpdateVisuals(playerScore);
    }
}
