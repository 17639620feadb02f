/*
 * Each frame, places this object at its parent's x/z with height snapped to the NavMesh within 100
 * units, and clears its rotation.
 */
using UnityEngine;

public class CShadowPosition : MonoBehaviour {
	Vector3 v3Temp;
	Transform t_parent;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	public void Update () {

		if( t_parent == null )
		{
			t_parent = transform.parent;
			// The initial height comes from the parent; it stays unchanged whenever NavMesh
			// sampling fails.
			v3Temp = t_parent.position;
		}

        if ( UnityEngine.AI.NavMesh.SamplePosition( t_parent.position, out CDefine.pNavMeshHit, 100.0f, UnityEngine.AI.NavMesh.AllAreas ) )
        {
            v3Temp.y = CDefine.pNavMeshHit.position.y;
        }

        v3Temp.x = t_parent.position.x;
		v3Temp.z = t_parent.position.z;

        transform.position = v3Temp;
        transform.rotation = Quaternion.identity;
        transform.localRotation = Quaternion.identity;

    }
}
