using UnityEngine;

/// <summary>
/// Sits on a lane marker's trigger ahead of the truck. collision is true while the lane is free:
/// traffic entering the trigger makes it false, and its leaving makes it true again.
/// </summary>
public class target_collision : MonoBehaviour {

    public bool collision = true;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "trafic")
        {
            collision = false;
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "trafic")
        {
            collision = true;
        }
    }
}
