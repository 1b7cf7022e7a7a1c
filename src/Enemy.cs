/*
 * Each enemy adds itself to a shared static list on Awake and chases Player.playerOne on the
 * NavMesh. On touching a Water-tagged trigger it leaves the list and is destroyed two seconds
 * later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Enemy : MonoBehaviour {
    public static List<Enemy> allEnemies = new List<Enemy>();

    [HideInInspector] public Rigidbody rb;

    private Player player;
    private NavMeshAgent agent;

    void Awake ()
    {
        allEnemies.Add(GetComponent<Enemy>());

        rb = GetComponent<Rigidbody>();

        agent = GetComponent<NavMeshAgent>();
    }

    void Start () {
		player = Player.playerOne;
	}

	void Update () {
        GoToPlayer();
	}

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Water")
        {
            allEnemies.Remove(GetComponent<Enemy>());
            Destroy(gameObject, 2);
        }
    }

    void GoToPlayer ()
    {
        // Beyond 10 units it paths toward the player. Within that range it stops by targeting its
        // own position and turns to face the player horizontally, keeping its own height.
        if (Vector3.Distance(transform.position, player.transform.position) > 10)
        {
            agent.SetDestination(player.transform.position);
        }
        else
        {
            agent.SetDestination(transform.position);
            transform.LookAt(new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z));
        }
    }
}
