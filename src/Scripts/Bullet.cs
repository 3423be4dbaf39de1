/*
 * Moves a networked bullet whose owner drives its lifetime, velocity and bounces. The
 * owner-writable IsAlive flag shows or hides the sprite and collider on every peer through
 * Valuechanged. Update on the owner adds up SpawnedDuration and clears the flag after SpawnTime
 * seconds. OnBulletSpawned announces each network spawn to listeners.
 */
using System;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

//Client autoritative movement.
public class Bullet : NetworkBehaviour
{

    public static Action<GameObject> OnBulletSpawned;

    //variables
    public Vector3 moveDir;
    public float SpawnedDuration;
    public float SpawnTime = 5;
    public float speed = 1;

    public NetworkVariable<bool> IsAlive = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
    public void OnEnable()
    {
        IsAlive.OnValueChanged += Valuechanged;
    }

    public void OnDisable()
    {
        IsAlive.OnValueChanged -= Valuechanged;
    }

    /// <summary>
    /// Setting IsAlive to true also resets SpawnedDuration, so the owner's lifetime count starts
    /// again from zero.
    /// </summary>
    private void Valuechanged(bool previousValue, bool newValue)
    {
        if (newValue == true)
        {
            GetComponent<SpriteRenderer>().enabled = true;
            GetComponent<Collider2D>().enabled = true;
            SpawnedDuration = 0f;
        }
        else
        {
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<Collider2D>().enabled = false;
        }
    }


    public void Update()
    {
        if (!IsOwner) return;

        SpawnedDuration += Time.deltaTime;
        // Example: with SpawnTime 5, the flag clears on the first owner frame after more than five
        // seconds have added up.
        if (SpawnedDuration > SpawnTime)
        {
            IsAlive.Value = false;
        }
    }

    public void ShootBullet()
    {
        if (!IsOwner) return;
        GetComponent<Rigidbody2D>().velocity = moveDir * speed;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!IsOwner) return;

        if (collision.transform.TryGetComponent<IHitable>(out IHitable hitable))
        {
            hitable.Hit(1);
            return;
        }

        Debug.Log(collision.contacts.Length);

        

        // Only the first contact is used: moveDir is reflected about the flipped contact normal
        // and the velocity is reset, so the speed stays the same.
        foreach(ContactPoint2D contact in collision.contacts)
        {
            moveDir = Vector3.Reflect(moveDir, -contact.normal);
            GetComponent<Rigidbody2D>().velocity = moveDir * speed;
            break;
        }
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        OnBulletSpawned?.Invoke(this.gameObject);
    }

    public override void OnNetworkDespawn()
    {
        base.OnNetworkDespawn();
        Debug.Log("Despawning bullet");
    }
}
