/*
 * Deals fireDamage, shared by every instance, to Enemy colliders staying in this trigger, at most
 * once per 0.1 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeDamage : MonoBehaviour
{
    public static float fireDamage = 50;
    private bool fireIterator = false;

    void OnTriggerStay(Collider other){
        if (!fireIterator) {
            if (other.CompareTag("Enemy")) {
                other.SendMessage("Damage",fireDamage);
            }
            // The flag is set even for non-enemy contacts, so any staying collider uses up the 0.1
            // s window.
            fireIterator = true;
            StartCoroutine(FireLoop());
        }
    }

    IEnumerator FireLoop(){
        yield return new WaitForSeconds(0.1f);
        fireIterator = false;
    }
}
