/*
 * Makes a Rigidbody trail its target along the path the target took. Update records the target's
 * position each frame, and FixedUpdate drops waypoints within 0.2 units and steers horizontally
 * toward the oldest remaining one at speed 10. Disabling the component clears the recorded path.
 */
using UnityEngine;
using System.Collections.Generic;


public class Follow : MonoBehaviour
{

    public Transform TargetTF;
    Rigidbody Rig;

    List<Vector3> PosList = new List<Vector3>();


    private void Awake()
    {
        Rig = GetComponent<Rigidbody>();
    }

    void OnDisable()
    {
        PosList.Clear();
    }

    private void Update()
    {
        // One waypoint per rendered frame while there is a target, as in FixedUpdate.
        if (TargetTF)
        {
            PosList.Add(new Vector3(TargetTF.position.x, TargetTF.position.y, TargetTF.position.z));
        }
    }

    private void FixedUpdate()
    {
        if (TargetTF)
        {
            while (PosList.Count > 0 && Vector3.Distance(transform.position, PosList[0]) < 0.2)
            {
                PosList.RemoveAt(0);
            }

            if (PosList.Count > 0)
            {
                // Lerp with t of 1 returns the new velocity outright, and the vertical speed is
                // set to 0.
                Rig.velocity = Vector3.Lerp(Rig.velocity, new Vector3(PosList[0].x - transform.position.x, 0, PosList[0].z - transform.position.z).normalized * 10, 1);
            }
            else
            {
                PosList.Add(TargetTF.position);
            }


        }
    }


}
