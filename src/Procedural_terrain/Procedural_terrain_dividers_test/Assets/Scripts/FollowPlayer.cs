/*
 * Keeps this object's light on the player's position each frame, after giving the light a fixed
 * range and intensity at start.
 */
using UnityEngine;


public class FollowPlayer : MonoBehaviour
{
    public PlayerControls player;

    
    void Start()
    {
        this.gameObject.GetComponent<Light>().range = 20;
        this.gameObject.GetComponent<Light>().intensity = 3f;
        this.transform.position = player.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Only position is copied, so the light does not turn with the player.
        this.transform.position = player.transform.position;
    }
}
