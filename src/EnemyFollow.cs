/*
 * Drives one enemy. It finds the object tagged Player, walks toward it and faces it every frame,
 * and inside attackRange it plays one of two hit animations and sends the target a Damage message
 * of 10. A hit needs two flags: ready, which each hit clears and Delay restores six seconds later,
 * and wait, which Wait sets 0.1 s after it is started. Damage received from elsewhere lowers
 * health, can start the Rage coroutine, and at zero or below Kill credits the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyFollow : MonoBehaviour
{

    public Transform target;
    private bool ready = true;
    public float speed;
    public float attackRange;
    public float health;
    private Animator anim;
    private float walkSpeed;
    private ParticleSystem particle;
    private bool wait;

    void Start()
    {
        anim = GetComponent<Animator>();
        anim.SetFloat("Walk", 1f);
        particle = GetComponentInChildren<ParticleSystem>();
        walkSpeed = speed;

    }

    // Update is called once per frame
    void Update()
    {
        if(target == null){
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if(player != null){
                target = player.transform;
            }
        }

        if(target == null){
            return;
        }

        float distance = Vector3.Distance(target.position, transform.position);

        //attack
        if(distance < attackRange && ready){

            // The guard keeps walkSpeed from being overwritten with the 0 that speed already holds
            // after an earlier frame in range.
            if(speed > 1){
                walkSpeed = speed;
            }

            speed = 0;
            anim.SetFloat("Walk", 0f);
            


            // The integer overload excludes the upper bound, so i is 0 or 1.
            int i = Random.Range(0, 2);


            StartCoroutine(Wait());

            if(i == 0 && ready && wait){

                ready = false;
                Debug.Log("hitting");
                anim.SetBool("Hit", true);
                target.SendMessage("Damage", 10f);
                if(health < 200){
                    particle.Play();
                }
                StartCoroutine(Delay());
                wait = false;
            }

            else if(i == 1 && ready && wait){

                
                ready = false;
                Debug.Log("hitting");
                anim.SetBool("Hit2", true);

                if(health < 200){
                    particle.Play();
                }


                target.SendMessage("Damage", 10f);
                StartCoroutine(Delay());
                wait = false;
            }


        }
        //follow
        else if(distance >= attackRange){

            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
            anim.SetFloat("Walk", 1f);
            speed = walkSpeed;
        }
        //in range, waiting for the next attack
        else{
            if(speed > 1){
                walkSpeed = speed;
            }
            speed = 0;
        }

        // Turns toward the target on every frame the target exists, including while attacking or
        // waiting.
        transform.LookAt(target, Vector3.up); 

    }

    public void Damage(float damage){
        health -= damage;

        // Rage only starts when health lands exactly on 200, for example from 250 after five hits
        // of 10.
        if(health == 200){
            anim.SetFloat("Walk", 0f);
            anim.SetTrigger("Rage");
            speed = walkSpeed = 0f;
            Debug.Log("Rage");

            particle.Play();

            StartCoroutine("Rage");
        }

        if(health <= 0){
            Kill();
        }
    }

    IEnumerator Rage(){
        yield return new WaitForSeconds(2.5f);
        anim.SetFloat("Walk", 1f);
        // After the 2.5s rage pause both the speed and the walking speed that following restores
        // become 10, replacing the original walking speed.
        speed = walkSpeed = 10f;
    }

    IEnumerator Delay(){
        // Clears both hit flags after 1 s, then allows the next attack 5 s later, 6 s after the
        // hit.
        yield return new WaitForSeconds(1f);
        anim.SetBool("Hit", false);
        anim.SetBool("Hit2", false);
        yield return new WaitForSeconds(5f);

        ready = true;
    }

    IEnumerator Wait(){
        yield return new WaitForSeconds(.1f);
        wait = true;
    }









    void Kill(){
        // Destroy takes effect at the end of the frame, so the two messages below still reach the
        // target.
        Destroy(this.gameObject);
        target.SendMessage("IncScore",5f);
        target.SendMessage("IncKilledEnemies");
    }
    
}
