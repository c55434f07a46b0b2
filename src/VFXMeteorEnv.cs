/*
 * SpawnMeteor places a visual effect at a random point around this object, outside a central mask
 * zone, dropped by a raycast onto the first collider below. Start fills two lists with points on
 * circles of radius BaseMaskZone and Zone around the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;


public class VFXMeteorEnv : MonoBehaviour
{
	public float BaseMaskZone=2f;
	public float Zone=4f;
	public VisualEffectAsset Effect;

	public int segment;

	public float	angle;


	public List<Vector3> BaseMaskCircle;
	public List<Vector3> ZoneCircle;


	// Update is called once per frame
	void Update()
	{

	}

	[EasyButtons.Button]
	public void SpawnMeteor()
	{
		var newGameobject = new GameObject("Meteor");
		var VFX = newGameobject.AddComponent<VisualEffect>();
		var point = PickRandomLocation();

DebugDrawer.DrawLine(transform, point, new Vector3(point.x,point.y- 100, point.z),0.05f);
		RaycastHit hit;
		// If the ray hits nothing, the meteor object stays at the world origin.
		if (Physics.Raycast(point, Vector3.down, out hit, Mathf.Infinity))
		{
			Debug.Log("Touch");		newGameobject.transform.position = hit.point;

		} 

		VFX.visualEffectAsset = Effect;
		VFX.Play();

	}

	Vector3 PickRandomLocation()
	{
		float x = 0;
		float z = 0;
		// Starting at 0,0 forces at least one draw. The loop repeats while both x and z lie within
		// BaseMaskZone of 0: with BaseMaskZone 2, x 1 and z 3 is kept but x 1 and z -1 is redrawn.
		while (CheckPosition(x, 0f) && CheckPosition(z, 0f))
		{
			x = Random.Range(-Zone, Zone);
			z = Random.Range(-Zone, Zone);

			Debug.Log( x.ToString() + " " + z.ToString());
		}
		return new Vector3(transform.position.x + x, transform.position.y, transform.position.z + z);
	}

	bool CheckPosition(float val, float pos)
	{
		if (val > 0)
		{
			return pos + BaseMaskZone > val;
		}
		else
		{
			return pos - BaseMaskZone < val;
		}
	}

	void Start()
	{
		float x = 0;
		float z = 0;
		// Runs segment+1 steps but skips step 0, adding segment points; angle keeps advancing, so
		// the second circle starts where the first ended.
		for (int i = 0; i < segment + 1; i++)
		{
			x = Mathf.Sin(Mathf.Deg2Rad * angle) * BaseMaskZone;
			z = Mathf.Cos(Mathf.Deg2Rad * angle) * BaseMaskZone;

			if (i > 0)
			{
				BaseMaskCircle.Add(new Vector3(transform.position.x + x, transform.position.y, transform.position.z + z));
			}
			angle += (360f / segment);
		}

		x = 0;
		z = 0;
		for (int i = 0; i < segment + 1; i++)
		{
			x = Mathf.Sin(Mathf.Deg2Rad * angle) * Zone;
			z = Mathf.Cos(Mathf.Deg2Rad * angle) * Zone;

			if (i > 0)
			{
				ZoneCircle.Add(new Vector3(transform.position.x + x, transform.position.y, transform.position.z + z));
			}
			angle += (360f / segment);
		}
	}
}
