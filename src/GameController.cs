/*
 * Runs the round: a countdown in time, waves of enemies placed on a ring around the player,
 * crystals near the player as kills accumulate, and an extra enemy2 every 20 kills. SpawnEnemies
 * loops forever. It spawns a wave whenever currentNumberOfEnemies is zero or less and otherwise
 * waits 5 s between checks. DecrementEnemyCount lowers that count and raises killedEnemies, which
 * Update compares against tempTracker, tempTracker2 and lastKilledEnemies. If no kill arrives
 * within emergencyTime, Update zeroes the count so the next check spawns a wave anyway.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public GameObject player;
    public Transform crystal;
    public GameObject playerTransform;
    public Transform enemy;
    public Transform enemy2;
    private int currentNumberOfEnemies;
    private float bonus;
    public int killedEnemies;

    private float timeBeforeSpawn = 1.5f;
    private float timeBetweenEnemies = .25f;
    private float timeBetweenWaves = 5.0f;
    public float time = 300;
    public float emergencyTime = 15f;
    public float enemiesPerWave = 10;

    [SerializeField]
    private int tempTracker, tempTracker2; //ensures a crystal is created every 5 kills
    private int lastKilledEnemies; //used for emergency timer
    private float lastKillTime; //used for emergency timer
    [SerializeField]
    private bool mini; //ensures there is a second enemy every 20 kills
    private int survivedWaves;

    void Start()
    {
        StartCoroutine(SpawnEnemies());
        Cursor.visible = false;
        lastKillTime = time;
        
    }

    void Update(){
       
        time -= Time.deltaTime;
        playerTransform = GameObject.FindWithTag("Player");


        //spawn a crystal
        if(killedEnemies % 5 == 0 && killedEnemies != tempTracker || killedEnemies > tempTracker + 5){
            SpawnCrystal();
        }

        //spawn a second enemy every 20 kills
        if(killedEnemies % 20 == 0 && killedEnemies != tempTracker2 || killedEnemies > tempTracker2 + 20){
            // The next enemy spawned consumes mini, so each time the flag is set one enemy2 is
            // added.
            mini = true;
            tempTracker2 += 20;
        }

        //check if you won
        if(time < 0){
            Win();
        }

        //emergency timer
        if(killedEnemies != lastKilledEnemies){
            lastKilledEnemies = killedEnemies;
            lastKillTime = time;
        }

        //spawn new enemies if nothing has been killed for too long
        if(lastKillTime - time > emergencyTime){
            currentNumberOfEnemies = 0;
        }
    }

    private void Win(){
        Debug.Log("You Win!");
    }

    //Spawns more enemies over time
    //Spawns more enemies after killing all enemies

    private IEnumerator SpawnEnemies(){

        yield return new WaitForSeconds(timeBeforeSpawn);

        while(true){

            if(currentNumberOfEnemies <= 0){

                // bonus starts at 0, so the first wave awards 0 points.
                player.SendMessage("IncScore", 100 * survivedWaves * bonus);

                // The int counter is compared to the float enemiesPerWave, so a value of 12.5
                // spawns 13 enemies.
                for(int i = 0; i < enemiesPerWave; i++){

                    
                    //spawning in circle around player


                    float spawnDistance = Random.Range(25,100);
            

                    float angles = Random.Range(0, 360);
                    float spawnX = playerTransform.transform.localPosition.x + Mathf.Cos(angles * Mathf.Deg2Rad) * spawnDistance;
                    // Enemies are spawned 25 to 99 units away in the horizontal plane.
                    float spawnZ = playerTransform.transform.localPosition.z + Mathf.Sin(angles * Mathf.Deg2Rad) * spawnDistance;

                    Instantiate(enemy, 
                                new Vector3(spawnX, 15f, spawnZ), 
                                this.transform.rotation);
 
                    if(mini){
                        Instantiate(enemy2, 
                                    new Vector3(spawnX + 2, 15f, spawnZ + 2), 
                                    this.transform.rotation);
                        currentNumberOfEnemies += 1;
                        mini = false;
                    }

                    currentNumberOfEnemies += 1;

                    yield return new WaitForSeconds(timeBetweenEnemies);
                }
            }
            
            // These two lines run on every pass, including passes that spawned nothing, so
            // enemiesPerWave is multiplied by the difficulty every 5 s.
            bonus = player.GetComponent<PlayerMovement>().getDifficulty();
            enemiesPerWave *= bonus;
            
            yield return new WaitForSeconds(timeBetweenWaves);
        }
    }

    public void DecrementEnemyCount(){
        // Each call marks one enemy gone and one kill counted, which feeds the crystal, enemy2 and
        // emergency checks in Update.
        currentNumberOfEnemies -= 1;
        killedEnemies += 1;
    }

    //Spawn a crystal randomly in radius
    private void SpawnCrystal(){

        playerTransform = GameObject.FindWithTag("Player");

        // The integer overload gives 5 to 24 units, a closer ring than the one enemies spawn on.
        float spawnDistance = Random.Range(5,25);
            
        float angles = Random.Range(0, 360);
        float spawnX = playerTransform.transform.localPosition.x + Mathf.Cos(angles * Mathf.Deg2Rad) * spawnDistance;
        float spawnZ = playerTransform.transform.localPosition.z + Mathf.Sin(angles * Mathf.Deg2Rad) * spawnDistance;

        Instantiate(crystal, new Vector3(spawnX,15f,spawnZ), this.transform.rotation);
        
        tempTracker += 5;
    }
}
