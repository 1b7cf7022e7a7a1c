using UnityEngine;

public class EnemySpawn : MonoBehaviour {

    private float timer;
    private float timerTarget;

    public GameObject enemyTemplate;

	void Start () {
        // The list is static and outlives a scene load, so a new level starts it empty.
        Enemy.allEnemies.Clear();
        timer = 0;
        timerTarget = 2;
	}
	
	void Update () {
		// Spawns one enemy every 2 s while fewer than 10 are registered.
		if (Enemy.allEnemies.Count < 10)
        {
            if (timer >= timerTarget)
            {
                timer = 0;
                SpawnEnemy();
            }
        }

        // The timer stops growing just past the target. After waiting at the cap, a spawn follows
        // as soon as the count drops.
        if (timer <= timerTarget)
        {
            timer += Time.deltaTime;
        }
	}

    void SpawnEnemy()
    {
        Instantiate(enemyTemplate, transform.position, transform.rotation);
    }
}
