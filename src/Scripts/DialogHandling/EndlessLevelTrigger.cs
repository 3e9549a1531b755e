/*
 * When the player enters, shifts the listed transforms, each enemy in the listed groups, all
 * active projectiles and each Leaf's nose position by teleportDiff, so they move together as one
 * block.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndlessLevelTrigger : MonoBehaviour {
	public Vector2 teleportDiff;
	public EnemyGroup[] groupsToTeleport;
	public List<Transform> thingsToTeleport;
	
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			foreach (Transform t in thingsToTeleport)
			{
				t.position += (Vector3)teleportDiff;
			}
			foreach (EnemyGroup group in groupsToTeleport)
			{
				foreach (EnemyScript enemy in group.enemies)
				{
					enemy.transform.position += (Vector3)teleportDiff;
				}
			}
			foreach (Projectile p in ShotsHandler.Instance.activeProjectiles)
			{
				p.transform.position += (Vector3)teleportDiff;
			}
			
			foreach (Leaf leaf in FindObjectsOfType(typeof(Leaf)))
			{
				leaf.NosePosition += (Vector3)teleportDiff;
			}
		}
	}
}
