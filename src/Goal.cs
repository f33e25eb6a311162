/*
 * Latches when a Player-tagged collider enters this trigger, and stays set until Reset clears it
 * at the start of play.
 */
using UnityEngine;

public class Goal : MonoBehaviour {
    private bool isPlayerDetected;

    public void Reset() {
        isPlayerDetected = false;
    }

    public bool IsPlayerDetected() {
        return isPlayerDetected;
    }

    void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            isPlayerDetected = true;
        }
    }
}
